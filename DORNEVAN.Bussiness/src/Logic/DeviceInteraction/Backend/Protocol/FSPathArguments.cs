/*
 * Encodes a file-system path argument as the UTF-8 name followed by one zero byte, with a size
 * helper that gives the exact buffer length needed.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

internal static class FSPathArguments
{
    private const int TrailingZeroLength = 1;
    public static int OutputBufferSize(string fileName)
    {
        return System.Text.Encoding.UTF8.GetByteCount(fileName) + TrailingZeroLength;
    }

    public static int TryWriteData(string fileName, Span<byte> data)
    {   
        var checkLength = System.Text.Encoding.UTF8.GetByteCount(fileName) + TrailingZeroLength;
        // Returns 0 without writing when the buffer is short; "a/b" needs 4 bytes and returns 4.
        if (data.Length < checkLength)
            return 0;

        var written = System.Text.Encoding.UTF8.GetBytes(fileName.AsSpan(), data);
        data[written] = 0;
        return written + 1;
    }
}
