/*
 * Decodes a file-system find-entry reply into an FSEntry. The reply holds a CMD_FS_ID_ANS status
 * at the first byte, a 4-byte signed length at bytes 1 to 4, and a UTF-8 name filling the rest.
 * Error statuses are checked before the length, so a short error reply still yields a specific
 * exception. A length of -1 marks a folder; any other value marks a file.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct FSFindEntryParser20(
    ) : IUserDataProcessor<FSEntry> 
{
    public Result<FSEntry> Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Only the status byte must be present at this point; the payload length is checked after
        // the status.
        if (bytes.Length < 1) {
            return Result<FSEntry>
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for remove file operation response; awaiting [{1}]"));
        }

        ref Byte reference = ref MemoryMarshal.GetReference(bytes);
        ref CMD_FS_ID_ANS status = ref Unsafe.As<Byte, CMD_FS_ID_ANS>(ref reference);

        // ERR, INTERNAL_ERROR, EFORBID and NOT_SUPPORTED each map to their own exception type.
        // Every other status, OK included, falls through to payload parsing.
        if (status == CMD_FS_ID_ANS.ERR) {
            return Result<FSEntry>
                .From(new FileNotFoundException("Unable to find first available file system entry in specified path"));
        } else if (status == CMD_FS_ID_ANS.INTERNAL_ERROR) {
            return Result<FSEntry>
                .From(new InvalidOperationException("Unable to remove file from file system, because of internal error"));
        } else if (status == CMD_FS_ID_ANS.EFORBID) {
            return Result<FSEntry>
                .From(new UnauthorizedAccessException("Unable to remove file from file system; forbidden operation or unauthorized access"));
        } else if (status == CMD_FS_ID_ANS.NOT_SUPPORTED) {
            return Result<FSEntry>
                .From(new NotSupportedException("Unable to remove file from file system, because FW doesn't support this operation"));
        }

        // Five bytes cover the status and the length, so a reply of exactly five bytes gives an
        // empty name.
        if (bytes.Length < 5) {
            return Result<FSEntry>
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file system entry response; awaiting [{5}]"));
        }

        // The length is read in host byte order from the four bytes after the status.
        ref int entityLength = ref Unsafe.As<byte, int>(ref Unsafe.Add(ref reference, 1));
        ref byte entityNameStart = ref Unsafe.Add(ref reference, 5);

        // Example: an 8-byte reply with length -1 yields a Folder whose Name is decoded from bytes
        // 5 to 7, three bytes. The name's size comes from the reply size, not from the length
        // field.
        return new FSEntry {
            Type = entityLength == -1 ? FSEntryType.Folder : FSEntryType.File,
            Length = entityLength,
            Name = Encoding.UTF8.GetString(MemoryMarshal.CreateReadOnlySpan<byte>(ref entityNameStart, bytes.Length - 5))
        };
    }
}
