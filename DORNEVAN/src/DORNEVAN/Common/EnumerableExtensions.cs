using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORNEVAN.Common;

/// <summary>
/// IEnumerable extension
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// check param in values.
    /// if value.In(1, 2) { }
    /// </summary>
    /// <typeparam name="T">just type constraint</typeparam>
    /// <param name="value">value</param>
    /// <param name="collection">in values</param>
    /// <returns>in values</returns>
    public static bool In<T>(this T value, params ReadOnlySpan<T> collection)
        where T : IEquatable<T>
            => collection.Contains(value);

    /// <summary>
    /// check null or has items
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="collection">Collection</param>
    /// <returns>returns !collection.Any()</returns>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? collection)
        => collection == null || !collection.Any();

    /// <summary>
    /// collection.ForEach(item => func(item));
    /// </summary>
    /// <typeparam name="T">Any Type</typeparam>
    /// <param name="collection">Collection</param>
    /// <param name="operation">Do operation</param>
    /// <returns>Operated Collection</returns>
    public static IEnumerable<T> ForEachDo<T>(this IEnumerable<T>? collection,
        Action<T> operation)
    {
        // A null source yields an empty array, so callers can chain calls without a null check.
        if (collection == null)
        {
            return Array.Empty<T>();
        }

        // The operation runs eagerly here and the same sequence is returned, so a lazy source is
        // enumerated again by whoever reads the result.
        foreach (var item in collection)
        {
            operation(item);
        }

        return collection;
    }

    /// <summary>
    /// item != null
    /// </summary>
    /// <typeparam name="TSource">The type of collection.</typeparam>
    /// <param name="source">collection</param>
    /// <returns>is not null or any element exists</returns>
    public static bool AnyOrNotNulled<TSource>(
        this IEnumerable<TSource>? source) => source != null && source.Any();

    /// <summary>
    /// Projects each element of a sequence to another type
    /// with invoking (ValueTask result) asynchronous method once.
    /// </summary>
    /// <typeparam name="T">Inner Input Task Result Type</typeparam>
    /// <typeparam name="TResult">Task Result Type
    /// (It is not Task&lt;TResult&gt; but TResult.)</typeparam>
    /// <param name="enumerable">Original Enumerable</param>
    /// <param name="selector">asynchronous selector delegate</param>
    /// <returns>async enumerable</returns>
    public static async IAsyncEnumerable<TResult> SelectAsync<T, TResult>(
        this IEnumerable<T> enumerable,
        Func<T, ValueTask<TResult>> selector)
    {
        // In an async iterator this check runs only when enumeration starts, not when SelectAsync
        // is called.
        ArgumentNullException.ThrowIfNull(enumerable, nameof(enumerable));

        foreach (var item in enumerable)
        {
            // Items are processed one at a time: the next selector call waits until the previous
            // result has been yielded, which keeps source order. ConfigureAwait(false) resumes
            // without the captured context.
            yield return await selector(item)
                .ConfigureAwait(false);
        }
    }
}
