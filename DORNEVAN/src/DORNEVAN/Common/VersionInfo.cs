using System.Globalization;

namespace DORNEVAN.Common;

/// <summary>
/// An application version as written "Major.Minor.Patch[.Build][-Revision]", e.g. "4.5.0.797-698".
/// Versions compare part by part in that order; a missing part counts as 0.
/// </summary>
public readonly struct VersionInfo : IEquatable<VersionInfo>, IComparable<VersionInfo>
{
    private readonly uint build;
    private readonly uint revision;
    private readonly string? text;

    private VersionInfo(ushort major, ushort minor, ushort patch, uint build, uint revision, string text)
    {
        Major = major;
        Minor = minor;
        Patch = patch;
        this.build = build;
        this.revision = revision;
        this.text = text;
    }

    public ushort Major { get; }

    public ushort Minor { get; }

    public ushort Patch { get; }

    /// <summary>
    /// Throws FormatException when the text is not a version.
    /// </summary>
    public static VersionInfo FromString(string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        var dash = value.IndexOf('-');
        var numbers = (dash < 0 ? value : value[..dash]).Split('.');
        if (numbers.Length is < 3 or > 4)
            throw new FormatException($"Invalid version: [{value}]");

        // NumberStyles.None rejects signs and spaces, and an empty part fails; a part above its
        // type's range throws OverflowException rather than FormatException.
        return new VersionInfo(
            ushort.Parse(numbers[0], NumberStyles.None, CultureInfo.InvariantCulture),
            ushort.Parse(numbers[1], NumberStyles.None, CultureInfo.InvariantCulture),
            ushort.Parse(numbers[2], NumberStyles.None, CultureInfo.InvariantCulture),
            numbers.Length > 3 ? uint.Parse(numbers[3], NumberStyles.None, CultureInfo.InvariantCulture) : 0,
            dash < 0 ? 0 : uint.Parse(value.AsSpan(dash + 1), NumberStyles.None, CultureInfo.InvariantCulture),
            value);
    }

    public int CompareTo(VersionInfo other)
    {
        var result = Major.CompareTo(other.Major);
        if (result == 0) result = Minor.CompareTo(other.Minor);
        if (result == 0) result = Patch.CompareTo(other.Patch);
        if (result == 0) result = build.CompareTo(other.build);
        if (result == 0) result = revision.CompareTo(other.revision);
        return result;
    }

    public bool Equals(VersionInfo other) => CompareTo(other) == 0;

    public override bool Equals(object? obj) => obj is VersionInfo other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Major, Minor, Patch, build, revision);

    /// <summary>
    /// text is null only for default(VersionInfo), which prints "0.0.0".
    /// </summary>
    public override string ToString() => text ?? $"{Major}.{Minor}.{Patch}";

    public static bool operator ==(VersionInfo left, VersionInfo right) => left.Equals(right);
    public static bool operator !=(VersionInfo left, VersionInfo right) => !left.Equals(right);
    public static bool operator <(VersionInfo left, VersionInfo right) => left.CompareTo(right) < 0;
    public static bool operator >(VersionInfo left, VersionInfo right) => left.CompareTo(right) > 0;
    public static bool operator <=(VersionInfo left, VersionInfo right) => left.CompareTo(right) <= 0;
    public static bool operator >=(VersionInfo left, VersionInfo right) => left.CompareTo(right) >= 0;
}
