/*
 * Maps the first byte of an ignore-button-training stop response, read as TRG, to a Result. The
 * meanings are the reverse of the start and clear parsers: TRG_CANCELED means training stopped and
 * succeeds, while TRG_READY means it is still running and gives OperationCanceledException.
 * TRG_ERROR gives NotSupportedException and other values InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on ignore button training (stop) command;
/// valid only for protocol version `1.0`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStopParser10
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for ignore button training (stop) response; awaiting [{1}]");
        }

        // Only byte 0 is inspected; any later bytes have no effect.
        return Unsafe.As<byte, TRG>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_CANCELED => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException(
                "Unable to stop ignore button training on device; request may not be fulfilled now"),
            TRG.TRG_READY => new OperationCanceledException(
                "Unable to stop ignore button training on device; still running on device"),
            _ => new InvalidOperationException("Unable to determinte status device after trying to stop ignore button training request")
        };
    }
}
