/*
 * Interprets the first reply byte as CMD_FS_ID_OPEN and succeeds only on ANSWER_OK. ANSWER_ERROR
 * gives a failed-open InvalidOperationException, and every other value gives a generic
 * InvalidOperationException.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileOpenParser20 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file open response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // One leading byte is enough; the length check above guarantees it exists, and nothing
        // after it is read.
        var result = Unsafe.ReadUnaligned<CMD_FS_ID_OPEN>(ref firstByte);

        return result switch
        {
            CMD_FS_ID_OPEN.CMD_FS_ID_ANSWER_OK => Result.Ok(),
            CMD_FS_ID_OPEN.CMD_FS_ID_ANSWER_ERROR => new InvalidOperationException("Failed to open file"),
            _ => new InvalidOperationException("Unknown status for close file command")
        };
    }
}
