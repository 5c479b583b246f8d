/*
 * Returns the int held in the first four bytes of a file-write reply, read in host byte order; no
 * status byte is examined.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

internal readonly struct FileWriteParser20(
    ) : IUserDataProcessor<int> 
{
    public Result<int> Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Fewer than four bytes cannot hold the int, so such replies fail.
        if (bytes.Length < 4) {
            return Result<int>
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file write response; awaiting [{4}]"));
        }

        return Unsafe.ReadUnaligned<int>(ref MemoryMarshal.GetReference(bytes));
    }
}
