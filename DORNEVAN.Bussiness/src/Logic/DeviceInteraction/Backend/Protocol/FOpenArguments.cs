/*
 * Encodes the argument block of a file-open request: the UTF-8 file name, a zero byte, then "rb"
 * or "wb" and another zero byte. OutputBufferSize gives exactly the size TryWriteData needs.
 */
using System.Runtime.CompilerServices;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

// ReSharper disable once InconsistentNaming
internal static class FOpenArguments
{
    private const int TrailingZeroLength = 1;
    private const int AccessTypeLength = 3;

    public static int OutputBufferSize(string fileName)
    {
        // Example: "log.txt" gives 7 + 1 + 3 = 11 bytes.
        return System.Text.Encoding.UTF8.GetByteCount(fileName) + TrailingZeroLength + AccessTypeLength;
    }

    public static int TryWriteData(FOpenMode mode, string fileName, Span<byte> data)
    {
        // <filename><nullbyte>rb|wb<nullbyte>
        var checkLength = System.Text.Encoding.UTF8.GetByteCount(fileName) + TrailingZeroLength + AccessTypeLength;
        // If the buffer is too small, nothing is written and 0 is returned.
        if (data.Length < checkLength)
            return 0;

        var written = System.Text.Encoding.UTF8.GetBytes(fileName.AsSpan(), data);
        data[written] = 0;
        // Any mode other than ReadBinary is written as "wb". The mode is written after the zero
        // byte, and the return value is name length + 1 + 3, so "log.txt" returns 11.
        written += System.Text.Encoding.UTF8.GetBytes(mode == FOpenMode.ReadBinary ? "rb\0" : "wb\0", data[(written + 1)..]) + 1;
        return written;
    }
}
