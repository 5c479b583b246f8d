/*
 * Reads the CMD_FS_ID_ANS status at the start of a file-system format reply and maps it to a
 * Result; nothing else in the reply is used.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FSFormatParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Empty replies fail before any read.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file system format operation response; awaiting [{1}]"));
        }

        // ReadUnaligned copies the status out, so the value does not depend on the span's
        // alignment.
        CMD_FS_ID_ANS status = Unsafe
            .ReadUnaligned<CMD_FS_ID_ANS>(
                source: ref MemoryMarshal.GetReference(bytes)
                );

        // BUSY is treated as success like OK. ERR, EFORBID, NOT_SUPPORTED and INTERNAL_ERROR map
        // to FileNotFoundException, UnauthorizedAccessException, NotSupportedException and
        // InvalidOperationException, which lets callers branch on exception type. Any other value
        // gives InvalidOperationException.
        return status switch {
            CMD_FS_ID_ANS.OK or CMD_FS_ID_ANS.BUSY => Result.Ok(),
            CMD_FS_ID_ANS.NOT_SUPPORTED => Result.From(new NotSupportedException("Unable to format file system; operation not supported")),
            CMD_FS_ID_ANS.INTERNAL_ERROR => Result.From(new InvalidOperationException("Unable to format file system; internal error")),
            CMD_FS_ID_ANS.ERR => Result.From(new FileNotFoundException("Unable to format file system; file is not available")),
            CMD_FS_ID_ANS.EFORBID => Result.From(new UnauthorizedAccessException("Unable to format file system; forbidden operation or unauthorized access")),
            _ => Result.From(new InvalidOperationException("Invalid status for open file command"))
        };
    }
}
