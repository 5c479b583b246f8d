/*
 * Maps a jump-to-bootloader reply to a Result from a TRG value at its first byte.
 * EraseFlashParser20, by contrast, reads its TRG at offset 9.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct JumpToBootloaderParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // One byte is enough for the status.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{1}]"));
        }

        // Only OK is success. INVALID_REQUEST gives NotSupportedException; UNKNOWN and unlisted
        // values give InvalidOperationException.
        return Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes)) switch {
            TRG.OK => Result.Ok(),
            TRG.INVALID_REQUEST => Result.From(new NotSupportedException("Unable to switch device bootloatder state; request may not be fulfilled now")),
            TRG.UNKNOWN => Result.From(new InvalidOperationException("Unable to switch device to bootloader state")),
            _ => Result.From(new InvalidOperationException("Unable to determinte status device after bootloade switch request"))
        };
    }
}
