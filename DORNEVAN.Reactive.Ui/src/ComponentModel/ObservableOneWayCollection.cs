/*
 * Applies a stream of collection-change records to a wrapped ObservableCollection and exposes it
 * read-only. Each record is moved onto the given scheduler and pushed into a subject. Separate
 * subscriptions to that subject handle add, remove, replace, reset and move. Any item that
 * implements IDisposable is disposed when it is removed, replaced or cleared, and again when the
 * collection itself is disposed. All subscriptions share one CompositeDisposable, which Dispose
 * tears down before it disposes the remaining items.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Collections.ObjectModel;
using System.Reactive.Linq;

using DORNEVAN.Common;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    public sealed class ObservableOneWayCollection<T>
        : ReadOnlyObservableCollection<T>, IDisposable
    {
        private readonly ObservableCollection<T> source;
        private readonly IScheduler scheduler;
        /// <summary>
        /// Holds the five action subscriptions and the event-source subscription, so one Dispose
        /// stops all updates.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable;

        public bool IsDisposed { get; private set; }

        public ObservableOneWayCollection(IObservable<CollectionChanged<T>> eventSource, ObservableCollection<T> source, IScheduler scheduler)
            : base(source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
            compositeDisposable = new CompositeDisposable();
            // The subject fans each record out to every per-action filter. The filters are
            // attached before the event source is subscribed, because a Subject does not buffer
            // and would drop earlier records.
            var mediator = new Subject<CollectionChanged<T>>();

            // Add inserts at the record's Index. For example, Index 0 on a list of two items puts
            // the value first.
            mediator.Where(v => v.Action == NotifyCollectionChangedAction.Add)
                .Subscribe(v => this.source.Insert(v.Index, v.Value)).DisposeWith(compositeDisposable);

            mediator.Where(v => v.Action == NotifyCollectionChangedAction.Remove)
                .Subscribe(v =>
                {
                    // The outgoing item is disposed while it is still in the list, and only then
                    // removed, so its index is still valid.
                    var item = this.source[v.Index] as IDisposable;
                    if (item != null) InvokeDispose(item);
                    this.source.RemoveAt(v.Index);
                }).DisposeWith(compositeDisposable);

            mediator.Where(v => v.Action == NotifyCollectionChangedAction.Replace)
                .Subscribe(v =>
                {
                    var item = this.source[v.Index] as IDisposable;
                    if (item != null) InvokeDispose(item);
                    // Replace keeps the slot and only swaps the value. This raises a replace
                    // notification instead of a remove and an add.
                    this.source[v.Index] = v.Value;
                }).DisposeWith(compositeDisposable);

            mediator.Where(v => v.Action == NotifyCollectionChangedAction.Reset)
                .Subscribe(v =>
                {
                    // `source` here is the constructor parameter, which is the same instance as
                    // the field.
                    foreach (var e in source)
                    {
                        var item = e as IDisposable;
                        if (item != null) InvokeDispose(item);
                    }
                    this.source.Clear();
                }).DisposeWith(compositeDisposable);

            mediator.Where(x => x.Action == NotifyCollectionChangedAction.Move)
                .Subscribe(x => this.source.Move(x.OldIndex, x.Index)).DisposeWith(compositeDisposable);

            eventSource
                .ObserveOn(this.scheduler)
                .Subscribe(mediator).DisposeWith(compositeDisposable);
        }

        public void Dispose()
        {
            // Repeated calls do nothing once IsDisposed is set.
            if (IsDisposed) return;
            OnDispose(true);
            IsDisposed = true;
        }

        private void OnDispose(bool isDisposing)
        {
            compositeDisposable.Dispose();
            // The items are copied to an array first, so disposing them cannot disturb the
            // enumeration.
            foreach (var item in this.ToArray().OfType<IDisposable>()) InvokeDispose(item);
        }

        private void InvokeDispose(object item)
        {
            (item as IDisposable)?.Dispose();
        }
    }
}
