/*
 * Parses a file-write reply made of a CMD_STATUS at the first byte followed by a 4-byte int.
 * FileWriteParser20, by contrast, reads the int at offset 0.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FileWriteParser21(
    ) : IUserDataProcessor<int> 
{
    public Result<int> Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Five bytes are required even for an error reply, because this check runs before the
        // status test.
        if (bytes.Length < 5) {
            return Result<int>
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file write response; awaiting [{5}]"));
        }

        ref byte reference = ref MemoryMarshal.GetReference(bytes);
        ref CMD_STATUS status = ref Unsafe.As<byte, CMD_STATUS>(ref reference);

        // NOT_SUPPORTED, ERROR and PAUSED are the only rejected statuses. OK, RUNNING and any
        // other value fall through to read the int.
        if (status == CMD_STATUS.NOT_SUPPORTED) {
            return Result<int>
                .From(new NotSupportedException("Failed to write data, because command is not supported by device"));
        }

        if (status == CMD_STATUS.ERROR) {
            return Result<int>
            .From(new InvalidOperationException("Failed to write data, because of internal error"));
        }

        if (status == CMD_STATUS.PAUSED) {
            return Result<int>
                .From(new InvalidOperationException("Failed to write data, becuase device is not ready to write"));
        }

        // The int is read unaligned from offset 1, in host byte order.
        return Unsafe
            .ReadUnaligned<int>(
                source: ref Unsafe.Add(ref reference, 1)
                );
    }
}
