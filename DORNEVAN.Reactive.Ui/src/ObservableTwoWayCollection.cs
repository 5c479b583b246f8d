using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using DORNEVAN.Common;

namespace DORNEVAN.Reactive.Ui;

/// <summary>
/// A collection that the view and the view model both change. The *OnScheduler methods post the
/// change to the context (the UI thread for a bound collection) and return at once; once disposed,
/// changes still queued are dropped.
/// </summary>
public sealed class ObservableTwoWayCollection<T> : ObservableCollection<T>, IDisposable
{
    private readonly SynchronizationContext context;

    public ObservableTwoWayCollection(SynchronizationContext context)
    {
        this.context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public bool IsDisposed { get; private set; }

    public void AddOnScheduler(T item) => Post(self => self.Add(item));

    public void AddRangeOnScheduler(IEnumerable<T> items) => Post(self =>
    {
        foreach (var item in items)
        {
            self.Add(item);
        }
    });

    public void RemoveOnScheduler(T item) => Post(self => self.Remove(item));

    public void ClearOnScheduler() => Post(self => self.Clear());

    public void Dispose() => IsDisposed = true;

    private void Post(Action<ObservableTwoWayCollection<T>> change)
        => context.Post(() =>
        {
            if (!IsDisposed)
            {
                change(this);
            }
        });
}
