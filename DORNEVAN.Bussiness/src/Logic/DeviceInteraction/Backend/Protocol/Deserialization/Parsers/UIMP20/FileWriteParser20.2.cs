/*
 * Reads the first four bytes of a file-write reply as a native-endian 32-bit integer and returns
 * it. No status byte is examined, so any value, including negatives, counts as success.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileWriteParser20 : IUserDataProcessor<int>
{
    public Result<int> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 4)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file write response; awaiting [{4}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        var result = Unsafe.ReadUnaligned<int>(ref firstByte);

        return result;
    }
}
