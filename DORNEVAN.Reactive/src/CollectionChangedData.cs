using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace DORNEVAN.Reactive;

public sealed class CollectionChangedData<T> {
  public CollectionChangedData(NotifyCollectionChangedEventArgs collectionChangedEventArgs)
    : this(collectionChangedEventArgs.OldItems, collectionChangedEventArgs.NewItems) {
    // Overrides the count-based action set by the chained constructor.
    action = collectionChangedEventArgs.Action;
  }

  public CollectionChangedData(T changedItem) {
    action = NotifyCollectionChangedAction.Replace;
    newItems = new([changedItem]);
    oldItems = new([]);
  }

  public CollectionChangedData(IEnumerable? oldItems, IEnumerable? newItems) {
    // Null lists become empty, so NewItems and OldItems are never null; Cast<T> throws on any item
    // not a T.
    this.newItems = newItems == null
                      ? new(Array.Empty<T>())
                      : new(newItems.Cast<T>().ToList());
    this.oldItems = oldItems == null
                      ? new(Array.Empty<T>())
                      : new(oldItems.Cast<T>().ToList());
    // Only new items count: none gives Reset, even when items were removed; otherwise Replace.
    action        = this.newItems.Count == 0 ? NotifyCollectionChangedAction.Reset : NotifyCollectionChangedAction.Replace;
  }

  private readonly NotifyCollectionChangedAction   action;
  private readonly ReadOnlyCollection<T> newItems;
  private readonly ReadOnlyCollection<T> oldItems;

  public NotifyCollectionChangedAction Action   => action;
  public ReadOnlyCollection<T>         NewItems => newItems;
  public ReadOnlyCollection<T>         OldItems => oldItems;
}
