namespace DORNEVAN.Common.Text.Utf8;

public static class SpanRemoveExtensions
{
    /// <summary>
    /// Copies the source into the destination without the elements found in values (for example
    /// the ':' separators of an address) and returns the filled part of the destination.
    /// </summary>
    public static Span<T> RemoveAll<T>(this ReadOnlySpan<T> source, Span<T> destination, ReadOnlySpan<T> values)
        where T : IEquatable<T>
    {
        var length = 0;
        foreach (var item in source)
        {
            if (values.IndexOf(item) < 0) destination[length++] = item;
        }

        return destination[..length];
    }
}
