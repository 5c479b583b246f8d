namespace DORNEVAN.Common.Text;

/// <summary>
/// Bytes as hexadecimal text, two digits per byte, no separators.
/// </summary>
public static class HexConverter
{
    public enum Casing
    {
        Upper,
        Lower,
    }

    public static string ToString(ReadOnlySpan<byte> bytes, Casing casing = Casing.Upper) =>
        casing == Casing.Upper ? Convert.ToHexString(bytes) : Convert.ToHexStringLower(bytes);
}
