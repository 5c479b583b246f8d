/*
 * Declares the two parameter-bag contracts: one keyed by character spans, one keyed by enum
 * members, each offering adding, exact-type reads, optional-value reads, sequence reads and key
 * checks.
 */
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Common;

public interface IParameters
{
    void Add<T>(ReadOnlySpan<char> lookupKey, T value);

    OptionalValue<T> GetValue<T>(ReadOnlySpan<char> lookupKey);
    IEnumerable<T> GetValues<T>(ReadOnlySpan<char> lookupKey);

    bool ContainsKey(ReadOnlySpan<char> lookupKey);
    
    bool TryGetValue<T>(ReadOnlySpan<char> lookupKey, [MaybeNullWhen(false)] out T value);
}

public interface IParameters<TEnum>
    where TEnum : Enum
{
    void Add<T>(TEnum lookupKey, T value);

    OptionalValue<T> GetValue<T>(TEnum lookupKey);
    IEnumerable<T> GetValues<T>(TEnum lookupKey);

    bool ContainsKey(TEnum lookupKey);

    bool TryGetValue<T>(TEnum lookupKey, [MaybeNullWhen(false)] out T value);
}
