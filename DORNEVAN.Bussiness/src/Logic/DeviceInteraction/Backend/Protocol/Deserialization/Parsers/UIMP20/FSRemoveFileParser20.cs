/*
 * Maps a remove-file reply to a Result from the CMD_FS_ID_ANS status at its first byte, using the
 * same status-to-exception table as FSFormatParser20.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FSRemoveFileParser20 : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // A reply must hold at least the status byte.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for remove file operation response; awaiting [{1}]"));
        }

        // The status is read unaligned from the first byte.
        CMD_FS_ID_ANS status = Unsafe.ReadUnaligned<CMD_FS_ID_ANS>(ref MemoryMarshal.GetReference(bytes));

        // OK and BUSY count as success. ERR becomes FileNotFoundException, EFORBID becomes
        // UnauthorizedAccessException and NOT_SUPPORTED becomes NotSupportedException;
        // INTERNAL_ERROR and unrecognised values become InvalidOperationException.
        return status switch {
            CMD_FS_ID_ANS.OK or CMD_FS_ID_ANS.BUSY => Result.Ok(),
            CMD_FS_ID_ANS.NOT_SUPPORTED => Result.From(new NotSupportedException("Unable to remove file from file system, because FW doesn't support this operation")),
            CMD_FS_ID_ANS.INTERNAL_ERROR => Result.From(new InvalidOperationException("Unable to remove file from file system, because of internal error")),
            CMD_FS_ID_ANS.ERR => Result.From(new FileNotFoundException("Unable to remove file from file system, because it is not available")),
            CMD_FS_ID_ANS.EFORBID => Result.From(new UnauthorizedAccessException("Unable to remove file from file system; forbidden operation or unauthorized access")),
            _ => Result.From(new InvalidOperationException("Invalid status for remove file operation"))
        };
    }
}
