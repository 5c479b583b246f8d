using System.Collections;
using System.Collections.Concurrent;

namespace DORNEVAN.Common.Collections;

/// <summary>
/// A thread-safe set; enumeration sees a moment's snapshot of the items.
/// </summary>
public sealed class ConcurrentHashSet<T> : IEnumerable<T> where T : notnull
{
    private readonly ConcurrentDictionary<T, byte> items = new();

    public int Count => items.Count;

    public bool IsEmpty => items.IsEmpty;

    /// <summary>
    /// False when the item is already in the set.
    /// </summary>
    public bool Add(T item) => items.TryAdd(item, 0);

    public bool TryRemove(T item) => items.TryRemove(item, out _);

    public void Clear() => items.Clear();

    public IEnumerator<T> GetEnumerator() => items.Keys.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
