/*
 * Maps a close-file reply to a Result using a CMD_FS_ID_CLOSE status at the first byte.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FileCloseParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // An empty reply fails without reading.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file close response; awaiting [{1}]"));
        }

        CMD_FS_ID_CLOSE status = Unsafe
            .ReadUnaligned<CMD_FS_ID_CLOSE>(
                source: ref MemoryMarshal.GetReference(bytes)
                );

        // Only OK is success. ERROR and any value outside the enum's named cases both return
        // InvalidOperationException and differ only in message.
        return status switch {
            CMD_FS_ID_CLOSE.OK => Result.Ok(),
            CMD_FS_ID_CLOSE.ERROR => Result.From(new InvalidOperationException("Failed to close file")),
            _ => Result.From(new InvalidOperationException("Unknown status for close file command"))
        };
    }
}
