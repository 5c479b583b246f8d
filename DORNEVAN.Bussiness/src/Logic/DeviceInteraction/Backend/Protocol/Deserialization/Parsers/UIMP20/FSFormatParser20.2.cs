/*
 * Turns the status byte of a file-system format reply into a Result. ANSWER_OK and FORMATTED both
 * count as success. Not-supported, internal error, not-found and access-denied each become a
 * matching exception type, and any other value fails with a generic InvalidOperationException.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FSFormatParser20 : IUserDataProcessor
{    
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file system format operation response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // ReadUnaligned returns the status as a value instead of holding a reference into the
        // span, so the byte's alignment does not matter.
        var result = Unsafe.ReadUnaligned<CMD_FS_ID_ANS>(ref firstByte);

        return result switch
        {
            CMD_FS_ID_ANS.CMD_FS_ID_ANSWER_OK or CMD_FS_ID_ANS.CMD_FS_ID_FORMATTED => Result.Ok(),
            CMD_FS_ID_ANS.CMD_FS_ID_NOT_SUPPORT => new NotSupportedException("Unable to format file system; operation not supported"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR => new InvalidOperationException("Unable to format file system; internal error"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR_NOT_FOUND => new FileNotFoundException("Unable to format file system; file is not available"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR_ACESSED_DENIED => new UnauthorizedAccessException("Unable to format file system; forbidden operation or unauthorized access"),
            _ => new InvalidOperationException("Invalid status for open file command")
        };
    }
}
