/*
 * Convenience wrappers over Parameters: tuple and KeyValuePair forms of AddOrUpdate, and getters
 * built on TryGetValue that return a fallback when the key is empty, missing or holds a value of
 * another type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// Extension methods for the <see cref="Parameters"/> class.
/// </summary>
public static class ParametersExtensions
{
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static void AddOrUpdate<T>(this Parameters self, in (string Key, T Value) tuple)
    => self.AddOrUpdate<T>(tuple.Key.AsSpan(), tuple.Value);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static void AddOrUpdate<T>(this Parameters self, in KeyValuePair<string, T> kv)
    => self.AddOrUpdate(kv.Key.AsSpan(), kv.Value);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static T GetValueOrDefault<T>(this Parameters self, ReadOnlySpan<char> lookupKey, [DisallowNull] T defaultValue)
  {
    if(self.TryGetValue(lookupKey, out T? value) is false)
      return defaultValue;

    return value;
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static IEnumerable<T> GetValuesOrDefault<T>(this Parameters self, ReadOnlySpan<char> lookupKey, [DisallowNull] IEnumerable<T> defaultValues)
  {
    if(self.TryGetValue(lookupKey, out IEnumerable<T>? values) is false)
      return defaultValues;

    return values;
  }

  /// <summary>
  /// Returns default(T) on a miss, so for an int a missing key and a stored 0 both give 0.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static T? GetValue<T>(this Parameters self, ReadOnlySpan<char> lookupKey)
  {
    if(self.TryGetValue(lookupKey, out T? value) is false)
      return default;

    return value;
  }

  /// <summary>
  /// The stored object itself must be an IEnumerable&lt;T&gt;: an int[] read with T = int succeeds,
  /// while a List&lt;object&gt; holding ints yields an empty sequence.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static IEnumerable<T> GetValues<T>(this Parameters self, ReadOnlySpan<char> lookupKey)
  {
    if(self.TryGetValue(lookupKey, out IEnumerable<T>? values) is false)
      return [];

    return values;
  }
}
