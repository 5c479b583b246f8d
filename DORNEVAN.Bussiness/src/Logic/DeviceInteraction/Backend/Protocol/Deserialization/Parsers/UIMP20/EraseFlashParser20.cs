/*
 * Maps an erase-flash reply to a Result from a TRG value read at offset 9; the first nine bytes
 * are skipped without being read.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct EraseFlashParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Ten bytes are needed because the status sits at index 9, so a 9-byte reply fails here.
        if (bytes.Length < 10) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{10}]"));
        }

        // Only TRG.OK is success. INVALID_REQUEST maps to NotSupportedException; UNKNOWN and any
        // other value map to InvalidOperationException.
        return Unsafe.As<byte, TRG>(ref Unsafe.Add(ref MemoryMarshal.GetReference(bytes), 9)) switch {
            TRG.OK => Result.Ok(),
            TRG.INVALID_REQUEST => Result.From(new NotSupportedException("Unable to erase flash on device; request may not be fulfilled now")),
            TRG.UNKNOWN => Result.From(new InvalidOperationException("Unable to erase flash on device")),
            _ => Result.From(new InvalidOperationException("Unable to determinte status device after erase flash request"))
        };
    }
}
