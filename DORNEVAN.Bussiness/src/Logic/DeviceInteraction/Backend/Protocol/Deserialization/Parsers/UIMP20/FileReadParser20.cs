/*
 * Extracts file data from a read reply laid out as a CMD_FS_ID_ANS status byte, a 4-byte signed
 * data length, then the data. Error statuses are rejected first, then the header size, then the
 * declared length against the bytes actually present. Only then is the data copied into a new
 * array. Statuses not named in the checks, OK among them, go on to parsing.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FileReadParser20(
    ) : IUserDataProcessor<byte[]> 
{
    public Result<byte[]> Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Only the status is needed to report an error, so the full header is checked later.
        if (bytes.Length < 1) {
            return Result<byte[]>
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read status response; awaiting [{1}]"));
        }

        ref CMD_FS_ID_ANS status = ref Unsafe.As<byte, CMD_FS_ID_ANS>(ref MemoryMarshal.GetReference(bytes));

        // Each of these five statuses returns before the length is read, so an error reply may be
        // a single byte.
        if (status == CMD_FS_ID_ANS.NOT_SUPPORTED) {
            return Result<byte[]>.From(new NotSupportedException("Failed to read data, because command is not supported by device"));
        }

        if (status == CMD_FS_ID_ANS.INTERNAL_ERROR) {
            return Result<byte[]>.From(new InvalidOperationException("Failed to read data, because of internal error"));
        }

        if (status == CMD_FS_ID_ANS.EBUSY) {
            return Result<byte[]>.From(new InvalidOperationException("Failed to read data, because device is not ready to write"));
        }

        if (status == CMD_FS_ID_ANS.ERR) {
            return Result<byte[]>.From(new InvalidOperationException("Failed to read data, because unable to find file to read from"));
        }

        if (status == CMD_FS_ID_ANS.EFORBID) {
            return Result<byte[]>.From(new InvalidOperationException("Failed to read data, because of unauthorized access"));
        }

        const int 
            DATA_LENGTH_LEN = sizeof(int)
            ;

        // Five bytes are needed: one status byte plus the int length.
        if (bytes.Length < (DATA_LENGTH_LEN + 1)) {
            return Result<byte[]>.From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read data response; awaiting [{(DATA_LENGTH_LEN + 1)}]"));
        }

        // The length is read in host byte order from bytes 1 to 4.
        int length = Unsafe.ReadUnaligned<int>(ref Unsafe.Add(ref MemoryMarshal.GetReference(bytes), 1));

        // Rejects negative lengths and lengths larger than the bytes after the header. Example: a
        // 9-byte reply has 4 data bytes, so length 4 is accepted and length 5 fails. Trailing
        // bytes beyond the declared length are ignored.
        if (length < 0 || length > bytes.Length - (DATA_LENGTH_LEN + 1)) {
            return Result<byte[]>.From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read data response; awaiting data of length [{length}]"));
        }

        ref byte start = ref Unsafe.Add(ref MemoryMarshal.GetReference(bytes), DATA_LENGTH_LEN + 1);

        // A zero length returns the shared empty array instead of allocating. Otherwise the data
        // is copied, so the result outlives the input span.
        return length == 0
            ? Array.Empty<byte>()
            : MemoryMarshal.CreateReadOnlySpan<byte>(ref start, length).ToArray();
    }
}
