using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public static class ArrayExtensions
{
    /// <summary>
    /// A null array converts to an empty span, so callers need no null check.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ReadOnlySpan<T> AsReadOnlySpan<T>(this T[]? self) => self;
}
