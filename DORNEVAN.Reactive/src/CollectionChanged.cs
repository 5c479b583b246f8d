using System.Collections.Specialized;

namespace DORNEVAN.Reactive {
  public static class CollectionChanged {
    /// <summary>
    /// Reset carries no item: Value, Index and OldIndex keep their defaults, so read Action first.
    /// </summary>
    public static CollectionChanged<T> Reset<T>() => new() { Action = NotifyCollectionChangedAction.Reset };
    public static CollectionChanged<T> Remove<T>(int index, T value) => new() { Index = index, Action = NotifyCollectionChangedAction.Remove, Value = value };
    public static CollectionChanged<T> Add<T>(int index, T value) => new() { Index = index, Value = value, Action = NotifyCollectionChangedAction.Add };
    public static CollectionChanged<T> Replace<T>(int index, T value) => new() { Index = index, Value = value, Action = NotifyCollectionChangedAction.Replace };
    /// <summary>
    /// Index is the destination, OldIndex the source; other factories leave OldIndex at 0.
    /// </summary>
    public static CollectionChanged<T> Move<T>(int oldIndex, int newIndex, T value) => new() { OldIndex = oldIndex, Index = newIndex, Value = value, Action = NotifyCollectionChangedAction.Move };
  }

  public class CollectionChanged<T> {
    public T? Value { get; set; }
    public int Index { get; set; }
    public int OldIndex { get; set; }
    public NotifyCollectionChangedAction Action { get; set; }
  }
}
