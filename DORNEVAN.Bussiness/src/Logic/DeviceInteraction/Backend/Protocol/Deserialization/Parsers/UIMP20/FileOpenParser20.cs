/*
 * Maps an open-file reply to a Result from a CMD_FS_ID_OPEN status at its first byte.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FileOpenParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // At least one byte is needed for the status.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file open response; awaiting [{1}]"));
        }

        CMD_FS_ID_OPEN status = Unsafe
            .ReadUnaligned<CMD_FS_ID_OPEN>(
                source: ref MemoryMarshal.GetReference(bytes)
                );

        // Only OK is success. ERROR and any unlisted value both give InvalidOperationException, so
        // callers can tell them apart only by message.
        return status switch {
            CMD_FS_ID_OPEN.OK => Result.Ok(),
            CMD_FS_ID_OPEN.ERROR => Result.From(new InvalidOperationException("Failed to open file")),
            _ => Result.From(new InvalidOperationException("Unknown status for close file command"))
        };
    }
}
