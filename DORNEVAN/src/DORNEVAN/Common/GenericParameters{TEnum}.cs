/*
 * Holds one value per enum member in an array slot whose index is the member's underlying value
 * reinterpreted as an int, and keeps a running count of filled slots. Keys maps filled slot
 * indices back to enum values; reads check the index against the number of member names and, as in
 * the string-keyed version, need an exact runtime type match.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public sealed class GenericParameters<TEnum>
    : IParameters<TEnum>,
      IEnumerable
    where TEnum : Enum
{
    /// <summary>
    /// Number of declared names; an enum with members 0, 1 and 2 gets three slots, and member 1
    /// uses parameters[1].
    /// </summary>
    private static readonly int MaxEnumCount = Enum.GetNames(typeof(TEnum)).Length;
    
    private readonly object[] parameters = new object[MaxEnumCount];
    private int count;
    
    public IEnumerable<TEnum> Keys
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => parameters.Select((p, i) => (p, i))
            .Where(t => t.p is not null)
            .Select(t => Unsafe.As<int, TEnum>(ref t.i));
    }
    
    public int Count
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => count;
    }
    
    /// <summary>
    /// Yields every raw slot, including null ones for members never added.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    IEnumerator IEnumerable.GetEnumerator() => parameters.GetEnumerator();
    
    public void Add<T>(TEnum lookupKey, T value)
    {
        var intValue = Unsafe.As<TEnum, int>(ref lookupKey);
        // Count grows only when the slot was empty; unlike the string-keyed Add, a later Add for
        // the same key replaces the stored value.
        if (parameters[intValue] is null)
        {
            ++count;
        }
        parameters[intValue] = value!;
    }
    
    public bool ContainsKey(TEnum lookupKey)
    {
        var intValue = Unsafe.As<TEnum, int>(ref lookupKey);
        
        // An index at or above the number of names is reported absent instead of reading past the
        // array.
        if (intValue < MaxEnumCount &&
            parameters[intValue] is not null)
        {
            return true;
        }

        return false;
    }
    
    public bool TryGetValue<T>(TEnum lookupKey, [MaybeNullWhen(false)] out T value)
    {
        var targetType = typeof(T);
        var intValue = Unsafe.As<TEnum, int>(ref lookupKey);

        if (intValue < MaxEnumCount)
        {
            var objValue = parameters[intValue];
    
            if (objValue is not null && objValue.GetType() == targetType)
            {
                value = (T)objValue;
                return true;
            }
        }

        value = default;
        return false;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OptionalValue<T> GetValue<T>(TEnum lookupKey) =>
        this.TryGetValue(lookupKey, out T value)
            ? OptionalValue.Some(value)
            : OptionalValue.None<T>();
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IEnumerable<T> GetValues<T>(TEnum lookupKey) =>
        this.ContainsKey(lookupKey) &&
        parameters[Unsafe.As<TEnum, int>(ref lookupKey)] is IEnumerable<T> values
            ? values
            : Enumerable.Empty<T>();
}
