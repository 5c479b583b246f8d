using System.Buffers;
using System.Globalization;
using System.Text;
using DORNEVAN.Common.Buffers;

namespace DORNEVAN.Common;

/// <summary>
/// byte[] extension
/// </summary>
public static class ByteArrayExtensions
{
    /// <summary>
    /// struct array packetizer. buffer.Packetize(128)...
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="self">target</param>
    /// <param name="packet">number in chunk</param>
    /// <returns>array packetizer</returns>
    public static ReadOnlySpanPacketizer<T> Packetize<T>(
        this T[] self, int packet)
        => new(self.AsReadOnlySpan(), packet);
    /// <summary>
    /// read-only span packetizer. buffer.Packetize(128)...
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="self">target</param>
    /// <param name="packet">number in chunk</param>
    /// <returns>read-only span packetizer</returns>
    public static ReadOnlySpanPacketizer<T> Packetize<T>(
        this ReadOnlySpan<T> self, int packet)
            => new(self, packet);

    /// <summary>
    /// read-only memory packetizer. buffer.Packetize(128)...
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="self">target</param>
    /// <param name="packet">number in chunk</param>
    /// <returns>read-only memory packetizer</returns>
    public static ReadOnlyMemoryPacketizer<T> Packetize<T>(
        this ReadOnlyMemory<T> self, int packet)
            => new(self, packet);

    /// <summary>
    /// binary data to hexstring
    /// </summary>
    /// <param name="ba">binary data</param>
    /// <returns>result string</returns>
    public static string ToHexString(this byte[] ba)
    {
        // Null and empty input both give an empty string rather than an exception.
        if (ba == null
            || ba.Length == 0)
        {
            return string.Empty;
        }

        var hex = new StringBuilder(ba.Length * 2);
        foreach (var b in ba)
        {
            // Each byte gives two lowercase digits, e.g. {0x0A, 0xFF} gives "0aff".
            _ = hex.AppendFormat("{0:x2}", b);
        }

        return hex.ToString();
    }

    /// <summary>
    /// hexstring to binaryt data
    /// </summary>
    /// <param name="hexString">input</param>
    /// <returns>binary</returns>
    public static byte[] FromHexString(this string hexString)
    {
        // An odd length returns an empty array instead of throwing, unlike
        // FromHexStringFast(string).
        if (hexString.Length % 2 != 0)
        {
            return [];
        }
        var ret = new byte[hexString.Length / 2];
        for (var i = 0; i < ret.Length; i++)
        {
            var parseText = hexString.Substring(i * 2, 2);
            // HexNumber accepts upper and lower case digits, e.g. "0aFF" gives {0x0A, 0xFF}.
            ret[i] = byte.Parse(parseText, NumberStyles.HexNumber);
        }

        return ret;
    }

    /// <summary>
    /// binary data to hexstring, fast method
    /// </summary>
    /// <param name="self">input</param>
    /// <returns>output</returns>
    public static unsafe string ToHexStringFast(this byte[] self)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        var l = self.Length;
        // Pinning keeps the GC from moving the array while the pointer is in use. An empty array
        // gives a null pointer, but with length 0 nothing is read and the result is empty.
        fixed (byte* p = self)
        {
            return ToHexStringFast(p, l);
        }
    }

    /// <summary>
    /// hexstring to binary, fast method
    /// </summary>
    /// <param name="self">input</param>
    /// <returns>output</returns>
    public static unsafe byte[] FromHexStringFast(this string self)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }
        // Checked here so that odd input throws; the pointer overload would return an empty array
        // instead.
        if ((self.Length & 1) != 0)
        {
            throw new ArgumentException(
                "Input must have even number of characters");
        }

        var l = self.Length;
        fixed (char* p = self)
        {
            return FromHexStringFast(p, l);
        }
    }


    /// <summary>
    /// binary data to hexstring, fast method
    /// </summary>
    /// <param name="buffer">input</param>
    /// <returns>output</returns>
    public static string ToHexStringFast(this ReadOnlyMemory<byte> buffer)
        => buffer.Span.ToHexStringFast();

    /// <summary>
    /// binary data to hexstring, fast method
    /// </summary>
    /// <param name="buffer">input</param>
    /// <returns>output</returns>
    public static unsafe string ToHexStringFast(
        this ReadOnlySpan<byte> buffer)
    {
        var length = buffer.Length;
        var chars_length = length * 2;
        // The output is built in a char array, two chars per input byte, and then copied into the
        // returned string.
        var chars_array = new char[chars_length];
        fixed (char* chars = chars_array)
        {
            var c = chars;

            for (var i = 0; i < length; i++)
            {
                // 48 is '0' and 0x57 is 'a' minus 10, so nibbles 0-9 map to '0'-'9' and 10-15 map to
                // 'a'-'f'. For example, 0x3C gives '3' then 'c'.
                var b = buffer[i] >> 4;
                *c = (char)(b + (b < 10 ? 48 : 0x57));
                c += 1;
                b = buffer[i] & 0xF;
                *c = (char)(b + (b < 10 ? 48 : 0x57));
                c += 1;
            }

            return new string(chars, 0, chars_length);
        }
    }

    /// <summary>
    /// binary data to hexstring, fast method
    /// </summary>
    /// <param name="buffer">input</param>
    /// <param name="length">buffer length</param>
    /// <returns>string internal</returns>
    public static unsafe string ToHexStringFast(byte* buffer, int length)
    {
        var chars_length = length * 2;
        var chars_array = new char[chars_length];
        fixed (char* chars = chars_array)
        {
            var c = chars;
            for (var i = 0; i < length; i++)
            {
                var b = buffer[i] >> 4;
                *c = (char)(b + (b < 10 ? 48 : 0x57));
                c += 1;
                b = buffer[i] & 0xF;
                *c = (char)(b + (b < 10 ? 48 : 0x57));
                c += 1;
            }

            return new string(chars, 0, chars_length);
        }
    }

    /// <summary>
    /// hexstring to binary, fast method
    /// </summary>
    /// <param name="buffer">input</param>
    /// <param name="length">buffer length</param>
    /// <returns>output</returns>
    public static unsafe byte[] FromHexStringFast(
        char* buffer, int length)
    {
        if ((length & 1) != 0)
        {
            return Array.Empty<byte>();
        }

        var l = length >> 1;
        var ret = new byte[l];

        for (var i = 0; i < l; i++)
        {
            var c = (byte)buffer[i * 2];
            var c2 = (byte)buffer[(i * 2) + 1];
            // The low four bits of a digit char give its value, and letters also have bit 0x40
            // set, which adds 9. '7' (0x37) gives 7, 'a' (0x61) gives 1+9=10 and 'F' (0x46) gives
            // 6+9=15. Only 0-9, a-f and A-F map to their hex values.
            c = (byte)((c & 0xF) + ((c & 0x40) >> 6) * 9);
            c2 = (byte)((c2 & 0xF) + ((c2 & 0x40) >> 6) * 9);

            // The high nibble comes from the first char and the low nibble from the second, so
            // "3c" gives 0x3C.
            ret[i] = (byte)(c << 4 | c2);
        }

        return ret;
    }
}
