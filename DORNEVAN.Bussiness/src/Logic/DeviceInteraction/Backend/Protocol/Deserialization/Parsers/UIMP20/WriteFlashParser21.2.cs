/*
 * Maps the CMD_STATUS reply to a write-flash request onto a Result by reading the first bytes as
 * CMD_STATUS.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct WriteFlashParser21 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(CMD_STATUS))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for write flash response; awaiting [{sizeof(CMD_STATUS)}]");

            var result = Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

            // CMD_STATUS_SUCCESS and CMD_STATUS_APPL both count as success. NOT_SUPPORTED becomes
            // NotSupportedException as a request that may not be fulfilled now, DEVICE_ERROR is a
            // hard failure, and any other value reports an undetermined status.
            return result switch
            {
                CMD_STATUS.CMD_STATUS_SUCCESS or CMD_STATUS.CMD_STATUS_APPL => Result.Ok(),
                CMD_STATUS.CMD_STATUS_NOT_SUPPORTED => new NotSupportedException("Unable to write flash on device; request may not be fulfilled now"),
                CMD_STATUS.CMD_STATUS_DEVICE_ERROR => new InvalidOperationException("Unable to write flash on device"),
                _ => new InvalidOperationException("Unable to determinte status device after write flash request")
            };
        }
    }
}
