/*
 * Maps the CMD_STATUS reply to an STM reboot command onto a Result, giving each known refusal its
 * own message so callers can tell an unsupported command from a paused or unavailable device.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct STMResetParser20 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(CMD_STATUS))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for NRF settings reset response; awaiting [{sizeof(CMD_STATUS)}]");

            var result = Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

            // CMD_STATUS_SUCCESS and CMD_STATUS_APPL both count as success.
            // CMD_STATUS_NOT_SUPPORTED is the only status that becomes NotSupportedException,
            // while wait and device-error states and any unlisted value all give
            // InvalidOperationException with different messages.
            return result switch
            {
                CMD_STATUS.CMD_STATUS_SUCCESS or CMD_STATUS.CMD_STATUS_APPL => Result.Ok(),
                CMD_STATUS.CMD_STATUS_NOT_SUPPORTED => new NotSupportedException("Reboot command is not supported by device"),
                CMD_STATUS.CMD_STATUS_WAIT => new InvalidOperationException("Unable to reboot; command is in pause state"),
                CMD_STATUS.CMD_STATUS_DEVICE_ERROR => new InvalidOperationException("Unable to reboot; device is not able to run right now"),
                _ => new InvalidOperationException("Internal/unknown error or command is not supported"),
            };
        }
    }
}
