using System;
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

/// <summary>
/// Parser for responses on write flash command;
/// valid only for protocol version `2.1`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct WriteFlashParser21
    : IUserDataProcessor
{
    /// <summary>
    /// Ready and cancelled both count as success. Unsupported and error use different exception
    /// types so callers can separate "not now" from a failed write.
    /// </summary>
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for write flash response; awaiting [{1}]");
        }

        // parsing erase result (from byte to enum); further compiler can define exact mapping as checking logic (jump tables)
        return Unsafe.As<byte, CMD_STATUS>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            CMD_STATUS.CMD_READY or CMD_STATUS.CMD_CANCELED => Result.Ok(),
            CMD_STATUS.CMD_UNSUPPORTED => new NotSupportedException(
                "Unable to write flash on device; request may not be fulfilled now"),
            CMD_STATUS.CMD_ERROR => new InvalidOperationException(
                "Unable to write flash on device"),
            _ => new InvalidOperationException(
                "Unable to determinte status device after write flash request"),
        };
    }
}
