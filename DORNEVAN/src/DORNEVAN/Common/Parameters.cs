/*
 * Stores boxed values under string keys and lets callers add and read them with ReadOnlySpan<char>
 * keys through the dictionary's span alternate lookup, so lookups need no string allocation. Add
 * and AddOrUpdate write through a reference to the dictionary slot; TryGetValue returns a value
 * only for a non-empty key whose stored object matches the requested type.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common;
public sealed class Parameters : IEnumerable<KeyValuePair<string, object>>
{
  public static Parameters Default { get; } = new();

  private const int DefaultCollectionSize = 8;
  private readonly Dictionary<string, object> parameters;

  public IEnumerable<string> Keys
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get { return this.parameters.Where(p => ReferenceEquals(p.Key, null) is false).Select(p => p.Key); }
  }

  public int Count
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get { return this.parameters.Count; }
  }

  public Parameters()
    => this.parameters = new Dictionary<string, object>(DefaultCollectionSize);

  /// <summary>
  /// The dictionary is used as-is, not copied; its comparer must support ReadOnlySpan&lt;char&gt;
  /// lookup, or GetAlternateLookup throws InvalidOperationException in the methods below.
  /// </summary>
  public Parameters(Dictionary<string, object> parameters)
    => this.parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
    => this.parameters.GetEnumerator();

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  IEnumerator IEnumerable.GetEnumerator()
    => this.parameters.GetEnumerator();

  /// <returns><c>true</c> - if added the value, <c>false</c> - if it already exists.</returns>
  public bool Add<T>(ReadOnlySpan<char> key, T value)
  {
    var parametersView = this.parameters.GetAlternateLookup<ReadOnlySpan<char>>();
    // A missing key is inserted with null, then filled; an existing key keeps its value and makes
    // Add return false.
    ref object? referenceValue = ref CollectionsMarshal.GetValueRefOrAddDefault(parametersView, key, out bool existsValue);

    if(!existsValue)
    {
      referenceValue = value;
      return true;
    }

    return false;
  }

  public void AddOrUpdate<T>(ReadOnlySpan<char> key, T value)
  {
    var parametersView = this.parameters.GetAlternateLookup<ReadOnlySpan<char>>();
    ref object? referenceValue = ref CollectionsMarshal.GetValueRefOrAddDefault(parametersView, key, out bool existsValue);

    referenceValue = value;
  }

  public bool TryGetValue<T>(ReadOnlySpan<char> lookupKey, [NotNullWhen(true)] out T value)
  {
    if(lookupKey.IsEmpty)
    {
      value = default!;
      return false;
    }

    var parametersView = this.parameters.GetAlternateLookup<ReadOnlySpan<char>>();

    if(parametersView.TryGetValue(lookupKey, out object? data) is false)
    {
      value = default!;
      return false;
    }

    // Type matching is done on the boxed object: a stored int 5 read as long returns false, and a
    // stored null also returns false.
    if(data is T typed)
      value = typed;
    else 
    { 
      value = default!; 
      return false;
    }
    
    return true;
  }
}
