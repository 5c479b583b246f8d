/*
 * Builds CollectionChanged<T> change records for each NotifyCollectionChangedAction kind, setting
 * only the fields that kind uses and leaving the rest at their defaults.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace DORNEVAN.Reactive;

/// <summary>
/// Hidden from editor completion lists, though still public and callable.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class CollectionChanged
{
    /// <summary>
    /// Index, OldIndex and Value keep their defaults, since a reset names no single item.
    /// </summary>
    public static CollectionChanged<T> Reset<T>() =>
        new() { Action = NotifyCollectionChangedAction.Reset };

    public static CollectionChanged<T> Remove<T>(int index, T value)
        => new()
        {
            Index = index,
            Action = NotifyCollectionChangedAction.Remove,
            Value = value
        };

    public static CollectionChanged<T> Add<T>(int index, T value)
        => new()
        {
            Index = index,
            Value = value,
            Action = NotifyCollectionChangedAction.Add
        };

    public static CollectionChanged<T> Replace<T>(int index, T value)
        => new()
        {
            Index = index,
            Value = value,
            Action = NotifyCollectionChangedAction.Replace
        };

    /// <summary>
    /// Of these factories, only Move sets OldIndex, and Index holds the destination: Move(2, 5, x)
    /// gives OldIndex 2 and Index 5.
    /// </summary>
    public static CollectionChanged<T> Move<T>(int oldIndex, int newIndex, T value)
        => new()
        {
            OldIndex = oldIndex,
            Index = newIndex,
            Value = value,
            Action = NotifyCollectionChangedAction.Move
        };
}
