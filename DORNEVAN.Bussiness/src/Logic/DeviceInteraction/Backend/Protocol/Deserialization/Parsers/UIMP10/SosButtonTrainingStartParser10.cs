/*
 * Maps the first byte of an SOS button training start response, read as TRG, to a Result.
 * TRG_READY succeeds, TRG_ERROR gives NotSupportedException, TRG_CANCELED gives
 * OperationCanceledException and any other value gives InvalidOperationException. An empty span is
 * rejected before the byte is read.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

[StructLayout(LayoutKind.Auto)]
internal readonly struct SosButtonTrainingStartParser10
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for sos button training (start) response; awaiting [{1}]");
        }

        // Only byte 0 decides the result; any extra bytes are ignored.
        return Unsafe.As<byte, TRG>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_READY => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException(
                "Unable to start SOS button training on device; request may not be fulfilled now"),
            TRG.TRG_CANCELED => new OperationCanceledException(
                "Unable to start SOS button training on device"),
            _ => new InvalidOperationException(
                "Unable to determinte status device after trying to start SOS button training request")
        };
    }
}
