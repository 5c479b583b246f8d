namespace DORNEVAN.Common;

/// <summary>
/// Extensions methods for <see cref="string"/> type.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// If passed string is null or empty returns <paramref name="defaultValue"/>.
    /// </summary>
    /// <param name="s">String for checking.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>Original string or <paramref name="defaultValue"/>.</returns>
    public static string? DefaultIfNullOrEmpty(this string? s, string? defaultValue)
    {
        // A whitespace-only string counts as content and is returned. The default may itself be
        // null, so the result can be null.
        return string.IsNullOrEmpty(s) ? defaultValue : s;
    }
}
