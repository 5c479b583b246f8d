/*
 * Holds a six-octet device address packed into one ulong, with input byte i stored at bits 8*i so
 * the first byte is the lowest octet. Parsing takes raw bytes or hex text with optional ':'
 * separators; formatting unpacks the same six octets in the same order and prints them as 12 hex
 * digits, so ToString output parses back through the char-span Parse. Equality, hashing and
 * ordering all work on the packed ulong, and + and - change it arithmetically.
 */
using System;
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using DORNEVAN.Common.Text.Utf8;
using DORNEVAN.Common;

namespace JALTENIX.Peripheral.BLE;

public readonly struct RFDeviceAddress : IComparable, IComparable<RFDeviceAddress>, IEquatable<RFDeviceAddress>, ISpanFormattable, IFormattable
{
    /// <summary>
    /// Packed address: bits 0 to 7 hold the first byte, bits 40 to 47 the sixth; formatting and
    /// ToByteArray read only these 48 bits.
    /// </summary>
    private readonly ulong macAddress;

    public static RFDeviceAddress ParseBytes(byte[] bytes)
    {
        // A null array becomes an empty span, so it throws InvalidOperationException from the
        // empty check rather than ArgumentNullException.
        return ParseBytes(bytes != null ? bytes.AsReadOnlySpan() : ReadOnlySpan<byte>.Empty);
    }

    public static bool TryParseBytes(byte[] bytes, [MaybeNullWhen(false)] out RFDeviceAddress result)
    {
        // A null array becomes an empty span, which makes this return false.
        return TryParseBytes(bytes != null ? bytes.AsReadOnlySpan() : ReadOnlySpan<byte>.Empty, out result);
    }

    public static RFDeviceAddress ParseBytes(ReadOnlySpan<byte> bytes)
    {
        // Only an empty span is rejected; a shorter one is accepted with the missing high octets
        // left zero, e.g. {0x11, 0x22} packs to 0x2211 and prints as 112200000000.
        if (bytes.IsEmpty) throw new InvalidOperationException("empty address");
        return new RFDeviceAddress(MacToUlong(bytes));
    }

    public static bool TryParseBytes(ReadOnlySpan<byte> bytes, [MaybeNullWhen(false)] out RFDeviceAddress result)
    {
        if (bytes.IsEmpty)
        {
            result = default;
            return false;
        }

        // Unlike ParseBytes, fewer than six bytes fails here instead of being zero-filled.
        if (bytes.Length < 6)
        {
            result = default;
            return false;
        }

        result = new RFDeviceAddress(MacToUlong(bytes));
        return true;
    }

    public static RFDeviceAddress Parse(string s, IFormatProvider? provider)
    {
        // Null and empty strings both become an empty span, which the span overload rejects with
        // InvalidOperationException.
        return Parse(string.IsNullOrEmpty(s) ? Span<char>.Empty : s.AsSpan(), provider);
    }

    public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, [MaybeNullWhen(false)] out RFDeviceAddress result)
    {
        // Null and empty strings both become an empty span, so the result is false.
        return TryParse(string.IsNullOrEmpty(s) ? Span<char>.Empty : s.AsSpan(), provider, out result);
    }

    public static RFDeviceAddress Parse(ReadOnlySpan<byte> s, IFormatProvider? provider)
    {
        if (s.IsEmpty) throw new InvalidOperationException("empty hex UTF8-String");

        Span<byte> local = stackalloc byte[s.Length]; // buffer copy
        s.CopyTo(local); // copy
        return ParseBytes(local);
    }

    public static bool TryParse(ReadOnlySpan<byte> s, IFormatProvider? provider, [MaybeNullWhen(false)] out RFDeviceAddress result)
    {
        if (s.IsEmpty)
        {
            result = default;
            return false;
        }

        ReadOnlySpan<byte> separator = stackalloc byte[] { 0x3A }; // :

        Span<byte> local = stackalloc byte[s.Length]; // buffer copy
        var concat = s.RemoveAll(local, separator);
        result = ParseBytes(concat);

        return true;
    }

    /// <summary>
    /// After ':' is removed the text is read as hex digits, two per octet, with the first pair
    /// becoming the lowest octet as in ToString.
    /// </summary>
    public static RFDeviceAddress Parse(ReadOnlySpan<char> s, IFormatProvider? provider)
    {
        // Empty input throws InvalidOperationException; non-hex characters or an odd digit count
        // make Convert.FromHexString throw FormatException.
        if (s.IsEmpty) throw new InvalidOperationException("empty/invalid hex string");

        ReadOnlySpan<char> separator = stackalloc char[] { ':' };

        Span<char> local = stackalloc char[s.Length]; // buffer copy
        var concat = s.RemoveAll(local, separator);
        // Example: "11:22:33:44:55:66" gives bytes 11 22 33 44 55 66, packed as 0x665544332211,
        // which ToString prints back as 112233445566.
        return new RFDeviceAddress(MacToUlong(Convert.FromHexString(concat)));
    }

    public static bool TryParse(ReadOnlySpan<char> s, IFormatProvider? provider, [MaybeNullWhen(false)] out RFDeviceAddress result)
    {
        if (s.IsEmpty)
        {
            result = default;
            return false;
        }

        provider ??= CultureInfo.CurrentCulture;

        ReadOnlySpan<char> separator = stackalloc char[] { ':' };

        Span<char> local = stackalloc char[s.Length]; // buffer copy
        var concat = s.RemoveAll(local, separator);
        result = new RFDeviceAddress(MacToUlong(Convert.FromHexString(concat)));


        return true;
    }

    [SkipLocalsInit]
    public bool TryFormat(Span<char> destination, out int charsWritten, ReadOnlySpan<char> format, IFormatProvider? provider)
    {
        // An empty format means 'X'; only the first character is examined, so "X2" formats like
        // "X" and anything not starting with X or x throws FormatException.
        var fmt = format.IsEmpty ? 'X' : format[0];
        provider ??= CultureInfo.CurrentCulture;

        var result = fmt switch
        {
            'X' => TryFormatX(destination, out charsWritten, provider),
            'x' => TryFormatX(destination, out charsWritten, provider, true),
            _ => throw new FormatException($"The {format} format string is not supported.")
        };

        return result;
    }

    public bool Equals(RFDeviceAddress deviceAddress)
    {
        return macAddress == deviceAddress.macAddress;
    }

    public int CompareTo(object? obj)
    {
        // Null sorts before every address, as IComparable expects.
        if (obj == null)
            return 1;

        if (obj is not RFDeviceAddress deviceAddress)
            throw new ArgumentException($"Object must be of type RFDeviceAddress.", nameof(obj));

        return CompareTo(deviceAddress);
    }

    public int CompareTo(RFDeviceAddress other)
    {
        // Unsigned comparison of the packed value, so the sixth byte is most significant: bytes 01
        // 00 00 00 00 02 pack to 0x020000000001 and compare greater than 02 00 00 00 00 01, packed
        // 0x010000000002.
        if (macAddress == other.macAddress)
            return 0;
        if (macAddress >= other.macAddress)
            return 1;
        return -1;
    }

    public override bool Equals(object? obj)
    {
        return obj is RFDeviceAddress other && Equals(other);
    }

    public static bool operator ==(RFDeviceAddress left, RFDeviceAddress right) => left.Equals(right);

    public static bool operator !=(RFDeviceAddress left, RFDeviceAddress right) => !(left == right);

    public static bool operator <(RFDeviceAddress left, RFDeviceAddress right) => left.CompareTo(right) < 0;

    public static bool operator >(RFDeviceAddress left, RFDeviceAddress right) => left.CompareTo(right) > 0;

    public static bool operator <=(RFDeviceAddress left, RFDeviceAddress right) => left.CompareTo(right) <= 0;

    public static bool operator >=(RFDeviceAddress left, RFDeviceAddress right) => left.CompareTo(right) >= 0;

    /// <summary>
    /// Arithmetic on the packed value carries from the first byte upward: FF 00 00 00 00 00 plus 1
    /// gives 00 01 00 00 00 00.
    /// </summary>
    public static RFDeviceAddress operator +(RFDeviceAddress left, uint right) => new RFDeviceAddress(left.macAddress + right);

    public static RFDeviceAddress operator -(RFDeviceAddress left, uint right) => new RFDeviceAddress(left.macAddress - right);

    private RFDeviceAddress(ulong macAddress)
    {
        this.macAddress = macAddress;
    }

    public override int GetHashCode()
    {
        // HashCode.Combine is seeded per process, so hash values differ between runs and must not
        // be stored.
        return HashCode.Combine(macAddress);
    }

    public byte[] ToByteArray()
    {
        // Byte order matches the parsing input: the first byte returned is the lowest octet.
        Span<byte> bytes = stackalloc byte[6];
        UlongToMac(macAddress, bytes);
        return bytes.ToArray();
    }

    public bool TryGetBytes(Span<byte> output)
    {
        // Needs room for six bytes; only the first six are written and any further bytes of output
        // are left untouched.
        if (output.IsEmpty || output.Length < 6)
            return false;

        UlongToMac(macAddress, output);

        return true;
    }

    public string ToString(string? format, IFormatProvider? formatProvider)
    {
        // Same rules as TryFormat: a null or empty format means "X" and only its first character
        // counts.
        if (string.IsNullOrEmpty(format)) format = "X";
        if (formatProvider == null) formatProvider = CultureInfo.CurrentCulture;

        string result = format[0] switch
        {
            'X' => FormatX(formatProvider),
            'x' => FormatX(formatProvider, true),
            _ => throw new FormatException($"The {format} format string is not supported.")
        };

        return result;
    }

    public override string ToString() => ToString("X", CultureInfo.CurrentCulture);

    [SkipLocalsInit]
    public string ToHexString() => ToString("X", CultureInfo.CurrentCulture);

    private static ulong MacToUlong(ReadOnlySpan<char> macBytes)
    {
        ulong mac = 0UL;
        for (int i = 0; i < macBytes.Length; i++)
        {
            mac |= (ulong)macBytes[i] << 8 * i;
        }

        return mac;
    }

    private static ulong MacToUlong(ReadOnlySpan<byte> macBytes)
    {
        ulong mac = 0UL;
        for (int i = 0; i < macBytes.Length; i++)
        {
            mac |= (ulong)macBytes[i] << 8 * i;
        }

        return mac;
    }

    /// <summary>
    /// Converts a ulong to a MAC address.
    /// </summary>
    private static void UlongToMac(ulong mac, Span<byte> bytes)
    {
        // Writes exactly six bytes, so the span must hold at least six; bits above 47 of the
        // packed value are dropped.
        for (int i = 5; i >= 0; i--)
        {
            bytes[i] = (byte)(mac >> (8 * i));
        }
    }

    [SkipLocalsInit]
    private string FormatX([NotNull] IFormatProvider formatProvider, bool lowerCase = false)
    {
        Span<byte> bytes = stackalloc byte[6];
        UlongToMac(macAddress, bytes);

        // Example: the packed value 0x665544332211 prints as "112233445566" upper case, or with
        // a-f in lower case when the flag is set; the provider is not consulted.
        return lowerCase ? Convert.ToHexStringLower(bytes) : Convert.ToHexString(bytes);
    }

    [SkipLocalsInit]
    private bool TryFormatX(Span<char> destination, out int charsWritten, IFormatProvider provider, bool lowerCase = false)
    {
        Span<byte> bytes = stackalloc byte[6];
        UlongToMac(macAddress, bytes);

        // Output matches ToString with the same format: 12 hex digits with no separators.
        return lowerCase
            ? Convert.TryToHexStringLower(bytes, destination, out charsWritten)
            : Convert.TryToHexString(bytes, destination, out charsWritten);
    }
}
