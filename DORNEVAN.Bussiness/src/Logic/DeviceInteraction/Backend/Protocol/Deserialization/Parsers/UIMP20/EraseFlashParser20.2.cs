/*
 * Interprets a device's erase-flash reply by the TRG value at offset 9. COMPLETE becomes success,
 * TIME_OUT and ERROR become distinct exceptions, and anything else is reported as an unknown
 * status.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct EraseFlashParser20 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // Ten bytes make sure offset 9, the only byte examined, lies inside the span.
        if (bytes.Length < 10)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{10}]");
        }

        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // Bytes 0–8 are skipped, so only the tenth byte decides the result.
        ref var tarValue = ref Unsafe.As<byte, TRG>(ref Unsafe.Add(ref firstByte, 9));

        return tarValue switch
        {
            TRG.COMPLETE => Result.Ok(),
            TRG.TIME_OUT => new NotSupportedException("Unable to erase flash on device; request may not be fulfilled now"),
            TRG.ERROR => new InvalidOperationException("Unable to erase flash on device"),
            _ => new InvalidOperationException("Unable to determinte status device after erase flash request")
        };
    }
}
