/*
 * Stores values of any type under string keys in one dictionary and lets callers add and read them
 * by character span, with no string allocated for a lookup. Reads are typed: TryGetValue and
 * GetValue need the stored object's exact runtime type, while GetValues accepts any stored
 * sequence of the requested element type.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common;

public sealed class GenericParameters
    : IParameters,
      IEnumerable
{
    /// <summary>
    /// Shared instance built with initial size 0, so its dictionary starts at the default capacity
    /// instead of sixteen.
    /// </summary>
    public static GenericParameters Default { get; } = new(0);

    private const int defaultSize = 16;

    private readonly Dictionary<string, object> parameters;
    
    public IEnumerable<string> Keys
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => parameters.Where(p => p.Key is not null).Select(p => p.Key);
    }
    
    public int Count
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => parameters.Count;
    }

    internal GenericParameters(int initialSize) =>
        parameters = initialSize > 0 ? new Dictionary<string, object>(initialSize) : new();

    public GenericParameters() : this(defaultSize)
    {
    }

    /// <summary>
    /// Yields each entry as a boxed KeyValuePair of string and object.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    IEnumerator IEnumerable.GetEnumerator() => parameters.GetEnumerator();
    
    public void Add<T>(ReadOnlySpan<char> key, T value)
    {
        // The alternate lookup hashes the span directly; when the key is absent this inserts it
        // with a null slot and hands back a reference to that slot, so one lookup both checks and
        // adds.
        ref var valueRef = ref CollectionsMarshal.GetValueRefOrAddDefault(
            parameters.GetAlternateLookup<ReadOnlySpan<char>>(),
            key,
            out var exists);
        
        // An existing key keeps its earlier value, so the first Add for a key wins and later ones
        // are ignored.
        if (!exists)
        {
            valueRef = value!;
        }
    }

    public bool ContainsKey(ReadOnlySpan<char> lookupKey)
    {
        var lookup = parameters.GetAlternateLookup<ReadOnlySpan<char>>();
        // True even when the stored value is null, while TryGetValue reports false for that same
        // key.
        return lookup.TryGetValue(lookupKey, out _);
    }
    
    public bool TryGetValue<T>(ReadOnlySpan<char> lookupKey, [MaybeNullWhen(false)] out T value)
    {
        if (lookupKey.IsEmpty)
        {
            value = default;
            return false;
        }
        
        var targetType = typeof(T);
        var lookup = parameters.GetAlternateLookup<ReadOnlySpan<char>>();

        // Matches on exact runtime type, not assignability: a stored List<int> read as
        // IEnumerable<int> fails here but succeeds through GetValues.
        if (lookup.TryGetValue(lookupKey, out var objValue)
            && objValue is not null
            && objValue.GetType() == targetType)
        {
            value = (T)objValue!;
            return true;
        }

        value = default;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OptionalValue<T> GetValue<T>(ReadOnlySpan<char> lookupKey) =>
        TryGetValue(lookupKey, out T value)
            ? OptionalValue.Some(value)
            : OptionalValue.None<T>();

    /// <summary>
    /// Succeeds when the stored object is an IEnumerable&lt;T&gt;, such as a list or array;
    /// otherwise an empty sequence is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IEnumerable<T> GetValues<T>(ReadOnlySpan<char> lookupKey) =>
        !lookupKey.IsEmpty
        && parameters.GetAlternateLookup<ReadOnlySpan<char>>().TryGetValue(lookupKey, out var objValue)
        && objValue is IEnumerable<T> values
            ? values
            : Enumerable.Empty<T>();
}
