/*
 * Extracts the data block from a file-read reply. The first byte is a CMD_FS_ID_ANS status, and
 * five failure codes end parsing with an exception. Any other status means data follows: a 32-bit
 * count at offset 1, then that many bytes from offset 5, which are copied into a new array so the
 * result outlives the input span.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileReadParser20 : IUserDataProcessor<byte[]>
{
    public Result<byte[]> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read status response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var writeResult = ref Unsafe.As<byte, CMD_FS_ID_ANS>(ref firstByte);

        if (writeResult == CMD_FS_ID_ANS.CMD_FS_ID_NOT_SUPPORT)
        {
            return new NotSupportedException("Failed to read data, because command is not supported by device");
        }
        else if (writeResult == CMD_FS_ID_ANS.CMD_FS_ID_ERR)
        {
            return new InvalidOperationException("Failed to read data, because of internal error");
        }
        else if (writeResult == CMD_FS_ID_ANS.CMD_FS_ID_ERR_NOT_READY)
        {
            return new InvalidOperationException("Failed to read data, because device is not ready to write");
        }
        else if (writeResult == CMD_FS_ID_ANS.CMD_FS_ID_ERR_NOT_FOUND)
        {
            return new InvalidOperationException("Failed to read data, because unable to find file to read from");
        }
        else if (writeResult == CMD_FS_ID_ANS.CMD_FS_ID_ERR_ACESSED_DENIED)
        {
            return new InvalidOperationException("Failed to read data, because of unauthorized access");
        }

        // This check comes after the status checks, so short failure replies report their
        // status-specific error.
        if (bytes.Length < 5)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read data response; awaiting [{5}]");
        }
        
        ref var currentPointer = ref Unsafe.Add(ref firstByte, 1);
        
        // The count is in native byte order. A count of zero returns the shared empty array
        // without touching the payload.
        var bytesRead = Unsafe.ReadUnaligned<int>(ref currentPointer);
        if (bytesRead == 0)
        {
            return Array.Empty<byte>();
        }

        // Rejects negative counts and counts longer than the payload. For example, with 8 bytes in
        // the span only 3 data bytes are available, so a count of 4 fails here and reports 9 as
        // the required length.
        if (bytesRead < 0 || bytesRead > bytes.Length - 5)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file read data response; awaiting [{5L + bytesRead}]");
        }
        
        currentPointer = ref Unsafe.Add(ref firstByte, 5);
        // Bytes beyond offset 5 plus the count are ignored.
        return ((ReadOnlySpan<byte>)MemoryMarshal.CreateReadOnlySpan(ref currentPointer, bytesRead)).ToArray();
    }
}
