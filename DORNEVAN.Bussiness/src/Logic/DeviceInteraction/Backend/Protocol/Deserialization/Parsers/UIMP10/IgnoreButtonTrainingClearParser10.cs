/*
 * Maps the first byte of an ignore-button-training clear response, read as TRG, to a Result.
 * TRG_READY succeeds, TRG_ERROR gives NotSupportedException, TRG_CANCELED gives
 * OperationCanceledException and any other value gives InvalidOperationException. An empty span
 * fails before any byte is read, and bytes after the first are ignored.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingClearParser10
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for ignore button training (clear) response; awaiting [{1}]");
        }

        return Unsafe.As<byte, TRG>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_READY => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException(
                "Unable to clean ignore button on device; request may not be fulfilled now"),
            TRG.TRG_CANCELED => new OperationCanceledException(
                "Ignore button clearing has been cancelled on device"),
            _ => new InvalidOperationException(
                "Unable to determinte status device after trying to clean ignore button training request")
        };
    }
}
