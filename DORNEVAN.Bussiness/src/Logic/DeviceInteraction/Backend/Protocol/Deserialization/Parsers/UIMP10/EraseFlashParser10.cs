using System;
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on erase flash command;
/// valid only for protocol version `1.0`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct EraseFlashParser10
    : IUserDataProcessor
{
    /// <summary>
    /// Only ready succeeds. Error maps to NotSupportedException and cancelled to
    /// InvalidOperationException. Any other byte is an undetermined status.
    /// </summary>
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{1}]");
        }

        // parsing erase result (from byte to enum); further compiler can define exact mapping as checking logic (jump tables)
        return Unsafe.As<byte, TRG>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_READY => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException(
                "Unable to erase flash on device; request may not be fulfilled now"),
            TRG.TRG_CANCELED => new InvalidOperationException(
                "Unable to erase flash on device"),
            _ => new InvalidOperationException(
                "Unable to determinte status device after erase flash request"),
        };
    }
}
