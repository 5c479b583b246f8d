/*
 * Reads the first bytes of an NRF settings reset reply as CMD_STATUS. CMD_STATUS_SUCCESS and
 * CMD_STATUS_APPL both count as success, and every other value fails with one generic
 * InvalidOperationException, so the specific status is not passed on.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct ResetNRFSettingsParser20 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            // sizeof on the enum gives the width of its underlying type, which is the minimum
            // reply length.
            if (bytes.Length < sizeof(CMD_STATUS))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for NRF settings reset response; awaiting [{sizeof(CMD_STATUS)}]");

            var result = Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

            return result switch
            {
                CMD_STATUS.CMD_STATUS_SUCCESS or CMD_STATUS.CMD_STATUS_APPL => Result.Ok(),
                _ => new InvalidOperationException("Failed to reset NRF settings do default state"),
            };
        }
    }
}
