/*
 * Decodes a file-system find-entry reply into an FSEntry. The first byte is a CMD_FS_ID_ANS
 * status, and four failure codes each map to their own exception type. Any other status falls
 * through to decoding the entry: a 32-bit length at offset 1, followed by the entry name as UTF-8
 * from offset 5 to the end of the span.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FSFindEntryParser20 : IUserDataProcessor<FSEntry>
{    
    public Result<FSEntry> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for remove file operation response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var result = ref Unsafe.As<byte, CMD_FS_ID_ANS>(ref firstByte);

        if (result == CMD_FS_ID_ANS.CMD_FS_ID_ERR_NOT_FOUND)
        {
            return new FileNotFoundException("Unable to find first available file system entry in specified path");
        }

        if (result == CMD_FS_ID_ANS.CMD_FS_ID_ERR)
        {
            return new InvalidOperationException("Unable to remove file from file system, because of internal error");
        }

        if (result == CMD_FS_ID_ANS.CMD_FS_ID_ERR_ACESSED_DENIED)
        {
            return new UnauthorizedAccessException("Unable to remove file from file system; forbidden operation or unauthorized access");
        }

        if (result == CMD_FS_ID_ANS.CMD_FS_ID_NOT_SUPPORT)
        {
            return new NotSupportedException("Unable to remove file from file system, because FW doesn't support this operation");
        }

        // This check comes after the status checks, so a one-byte failure reply still reports its
        // specific error rather than a length error.
        if (bytes.Length < 5)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file system entry response; awaiting [{5}]");
        }
        
        // The length is read in place in native byte order. A value of -1 marks a directory, and
        // any other value marks a file whose Length is that value.
        ref var length = ref Unsafe.As<byte, int>(ref Unsafe.Add(ref firstByte, 1));
        ref var bytesPointer = ref Unsafe.Add(ref firstByte, 5);

        return new FSEntry
        {
            Type = length == -1 ? FSEntryType.Directory : FSEntryType.File,
            Length = length,
            Name = Encoding.UTF8.GetString(MemoryMarshal.CreateReadOnlySpan(ref bytesPointer, bytes.Length - 5)),
        };
    }
}
