/*
 * Default interface methods let a span-based comparer also serve as an array comparer, for example
 * as a dictionary key comparer.
 */
using System.Collections.Generic;

namespace DORNEVAN.Common.Buffers;

public interface IReadOnlySpanEqualityComparer<T> : IEqualityComparer<T[]>
{
    bool Equals(ReadOnlySpan<T> left, ReadOnlySpan<T> right);
    int GetHashCode(ReadOnlySpan<T> key);
    /// <summary>
    /// A null array becomes an empty span, so null and an empty array compare equal and hash alike.
    /// </summary>
    bool IEqualityComparer<T[]>.Equals(T[]? left, T[]? right) 
        => Equals(left ?? ReadOnlySpan<T>.Empty, right ?? ReadOnlySpan<T>.Empty);
    int IEqualityComparer<T[]>.GetHashCode(T[]? key)
        => GetHashCode(key ?? ReadOnlySpan<T>.Empty);
}
