/*
 * Maps the leading CMD_FS_ID_ANS status of a remove-file reply onto a Result. ANSWER_OK or DELETED
 * count as success. Not-supported, internal error, not-found and access-denied become
 * NotSupportedException, InvalidOperationException, FileNotFoundException and
 * UnauthorizedAccessException respectively, and unrecognised codes also yield
 * InvalidOperationException.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

internal readonly struct FSRemoveFileParser20 : IUserDataProcessor
{    
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for remove file operation response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // Only the first byte is consulted, so a one-byte reply is enough and any further bytes
        // are ignored.
        var result = Unsafe.ReadUnaligned<CMD_FS_ID_ANS>(ref firstByte);

        return result switch
        {
            CMD_FS_ID_ANS.CMD_FS_ID_ANSWER_OK or CMD_FS_ID_ANS.CMD_FS_ID_DELETED => Result.Ok(),
            CMD_FS_ID_ANS.CMD_FS_ID_NOT_SUPPORT => new NotSupportedException("Unable to remove file from file system, because FW doesn't support this operation"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR => new InvalidOperationException("Unable to remove file from file system, because of internal error"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR_NOT_FOUND => new FileNotFoundException("Unable to remove file from file system, because it is not available"),
            CMD_FS_ID_ANS.CMD_FS_ID_ERR_ACESSED_DENIED => new UnauthorizedAccessException("Unable to remove file from file system; forbidden operation or unauthorized access"),
            _ => new InvalidOperationException("Invalid status for remove file operation")
        };
    }
}
