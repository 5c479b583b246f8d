/*
 * Turns INotifyCollectionChanged events into Rx observables. CollectionChangedAsObservable is the
 * common source. ToCollectionChanged and the Observe*Changed methods filter its events by action
 * and project the changed items. The ObserveElement* methods route through ObserveElementCore,
 * which keeps one inner subscription per element in step with adds, removes, replaces and resets.
 * CollectionItemsChange does similar bookkeeping with PropertyChanged handlers and reports both
 * membership changes and relevant property changes as CollectionChangedData. Per-subscription
 * state, such as handler lists and subscription caches, lives inside each Observable.Create
 * callback, so every subscriber gets its own.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using DORNEVAN.Common;
using static System.Collections.Specialized.NotifyCollectionChangedAction;

namespace DORNEVAN.Reactive;

public static class NotifyCollectionChangedExtensions
{
    /// <summary>
    /// Each subscriber attaches five handlers to CollectionChanged, one per action. Every event
    /// passes exactly one of the five filters, so it yields one CollectionChanged value. Only the
    /// first item of NewItems or OldItems is reported; for example, adding x at index 3 yields
    /// Add(3, x), and any further items in a multi-item event are dropped.
    /// </summary>
    public static IObservable<CollectionChanged<TIn>> ToCollectionChanged<TIn>(this INotifyCollectionChanged self)
        => Observable.Create<CollectionChanged<TIn>>(ox =>
        {
            // Owns all five inner subscriptions, so disposing what the subscriber receives
            // detaches every handler at once.
            CompositeDisposable h = new();

            self.CollectionChangedAsObservable()
                .Where(e => e.Action == Add)
                .Select(e => CollectionChanged.Add(e.NewStartingIndex, e.NewItems.Cast<TIn>().First()))
                .Subscribe(c => ox.OnNext(c))
                .DisposeWith(h);

            // Remove reports OldStartingIndex and the first old item, since a removal carries no
            // new items.
            self.CollectionChangedAsObservable()
                .Where(e => e.Action == Remove)
                .Select(e => CollectionChanged.Remove<TIn>(e.OldStartingIndex, e.OldItems.Cast<TIn>().First()))
                .Subscribe(c => ox.OnNext(c))
                .DisposeWith(h);

            // Replace reports the new item at NewStartingIndex; the replaced old item is not part
            // of the result.
            self.CollectionChangedAsObservable()
                .Where(e => e.Action == Replace)
                .Select(e => CollectionChanged.Replace(e.NewStartingIndex, e.NewItems.Cast<TIn>().First()))
                .Subscribe(c => ox.OnNext(c))
                .DisposeWith(h);
            // Reset carries no index or item; consumers must re-read the collection themselves.
            self.CollectionChangedAsObservable()
                .Where(e => e.Action == Reset)
                .Select(_ => CollectionChanged.Reset<TIn>())
                .Subscribe(c => ox.OnNext(c))
                .DisposeWith(h);

            // Move reports both indices plus the first moved item, taken from NewItems.
            self.CollectionChangedAsObservable()
                .Where(e => e.Action == Move)
                .Select(e => CollectionChanged.Move(e.OldStartingIndex, e.NewStartingIndex, e.NewItems.Cast<TIn>().First()))
                .Subscribe(c => ox.OnNext(c))
                .DisposeWith(h);

            // Returning the composite ties the lifetime of all five handlers to the outer
            // subscription.
            return h;
        });

    /// <summary>
    /// Typed forms of ToCollectionChanged, ObserveAddChanged and ObserveRemoveChanged: the item type
    /// comes from the collection, so callers name no type argument.
    /// </summary>
    public static IObservable<CollectionChanged<T>> ToCollectionChanged<T>(this ObservableCollection<T> self)
        => ((INotifyCollectionChanged)self).ToCollectionChanged<T>();

    /// <summary>
    /// The cast makes the call bind to the INotifyCollectionChanged overload; without it, overload
    /// resolution would pick this more specific method again and recurse forever.
    /// </summary>
    public static IObservable<T> ObserveAddChanged<T>(this ObservableCollection<T> source)
        => ((INotifyCollectionChanged)source).ObserveAddChanged<T>();

    /// <summary>
    /// Same cast as above, so the call reaches the interface overload rather than this method.
    /// </summary>
    public static IObservable<T> ObserveRemoveChanged<T>(this ObservableCollection<T> source)
        => ((INotifyCollectionChanged)source).ObserveRemoveChanged<T>();

    /// <summary>
    /// Every subscription adds its own CollectionChanged handler and removes it on dispose. The
    /// conversion lambda drops the sender and forwards only the event args.
    /// </summary>
    public static IObservable<NotifyCollectionChangedEventArgs> CollectionChangedAsObservable<T>(this T source)
        where T : INotifyCollectionChanged
    {
        return Observable.FromEvent<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
            h => (sender, e) => h(e),
            h => source.CollectionChanged += h,
            h => source.CollectionChanged -= h);
    }

    /// <summary>
    /// Emits only NewItems[0], cast to T; an event that adds several items yields just the first.
    /// </summary>
    public static IObservable<T> ObserveAddChanged<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Add)
            .Select(e => (T)e.NewItems![0]!);

    /// <summary>
    /// Array form of the above: every added item in the event, in event order.
    /// </summary>
    public static IObservable<T[]> ObserveAddChangedItems<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Add)
            .Select(e => e.NewItems!.Cast<T>().ToArray());

    /// <summary>
    /// Emits only OldItems[0], so a multi-item removal reports its first removed item.
    /// </summary>
    public static IObservable<T> ObserveRemoveChanged<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Remove)
            .Select(e => (T)e.OldItems![0]!);

    public static IObservable<T[]> ObserveRemoveChangedItems<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Remove)
            .Select(e => e.OldItems!.Cast<T>().ToArray());

    /// <summary>
    /// Pairs the first old item with the first new item; for a Move event both lists describe the
    /// moved item(s).
    /// </summary>
    public static IObservable<(T, T)> ObserveMoveChanged<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Move)
            .Select(e => ((T)e.OldItems![0]!, (T)e.NewItems![0]!));

    public static IObservable<(T[], T[])> ObserveMoveChangedItems<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Move)
            .Select(e => (e.OldItems!.Cast<T>().ToArray(), e.NewItems!.Cast<T>().ToArray()));

    /// <summary>
    /// For Replace, the pair is (item that was replaced, item that took its place).
    /// </summary>
    public static IObservable<(T, T)> ObserveReplaceChanged<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Replace)
            .Select(e => ((T)e.OldItems![0]!, (T)e.NewItems![0]!));

    public static IObservable<(T[], T[])> ObserveReplaceChangedItems<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Replace)
            .Select(e => (e.OldItems!.Cast<T>().ToArray(), e.NewItems!.Cast<T>().ToArray()));

    /// <summary>
    /// Emits Unit because a Reset event carries no usable item data.
    /// </summary>
    public static IObservable<Unit> ObserveResetChanged<T>(this INotifyCollectionChanged source)
        => source.CollectionChangedAsObservable()
            .Where(e => e.Action == Reset)
            .Select(_ => Unit.Default);

    /// <summary>
    /// Yields (element, value) for every value each current element's ObserveProperty stream emits.
    /// Elements added later are subscribed as they arrive. isPushCurrentValueAtFirst is passed
    /// straight to ObserveProperty for each element.
    /// </summary>
    public static IObservable<(TElement, TProperty)>
        ObserveElementProperty<TCollection, TElement, TProperty>(
            this TCollection source,
            Expression<Func<TElement, TProperty>> propertySelector,
            bool isPushCurrentValueAtFirst = true)
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
        where TElement : class, INotifyPropertyChanged
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(propertySelector);
        // The body is cast directly to MemberExpression, and its member must be a property; a
        // field selector is rejected here.
        if (((MemberExpression)propertySelector.Body).Member is not PropertyInfo)
        {
            throw new ArgumentException("propertySelector is not property expression");
        }

        return ObserveElementCore<TCollection, TElement, (TElement, TProperty)>(
            source, (x, observer) =>
                x.ObserveProperty(propertySelector, isPushCurrentValueAtFirst)
                    .Subscribe(y => observer.OnNext((x, y))));
    }

    /// <summary>
    /// Like ObserveElementProperty, but the selected property is itself an IObservable. Its
    /// emissions are paired with the owning element.
    /// </summary>
    public static IObservable<(TElement, TProperty)>
        ObserveElementObservableProperty<TCollection, TElement, TProperty>(
            this TCollection source,
            Expression<Func<TElement, IObservable<TProperty>>> propertySelector)
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
        where TElement : class
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(propertySelector);
        // The body may be a bare member access or one wrapped in a unary node such as a
        // conversion; the unary operand is unwrapped to reach the member.
        if (propertySelector.Body is not MemberExpression expression)
        {
            if (propertySelector.Body is not UnaryExpression unaryExpression)
            {
                throw new ArgumentException("Input expression must describe only property", nameof(propertySelector));
            }

            expression = unaryExpression.Operand as MemberExpression
                         ?? throw new ArgumentException("Failed to interpret property", nameof(propertySelector));
        }

        if (expression.Member is not PropertyInfo)
        {
            throw new ArgumentException("propertySelector is not property expression");
        }

        // The getter is looked up once and shared by every element's subscription.
        var getter = AccessorCache<TElement>.LookupGetter(propertySelector, out _);

        return ObserveElementCore<TCollection, TElement, (TElement, TProperty)>(
            source, (x, observer) =>
                getter(x)
                    .Subscribe(y => observer.OnNext((x, y))));
    }

    /// <summary>
    /// Forwards every PropertyChanged of every current element, paired with that element, without
    /// filtering by property name.
    /// </summary>
    public static IObservable<(TElement? Element, PropertyChangedEventArgs Property)>
        ObserveElementPropertyChanged<TCollection, TElement>(this TCollection source)
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
        where TElement : class, INotifyPropertyChanged
    {
        ArgumentNullException.ThrowIfNull(source);
        return ObserveElementCore<TCollection, TElement, (TElement? Element, PropertyChangedEventArgs Property)>(
            source, (x, observer) =>
                x.PropertyChangedAsObservable()
                    .Subscribe(y => observer.OnNext((x, y))));
    }

    /// <summary>
    /// The selector is reduced to a name once. Item changes are then matched by ordinal string
    /// equality against each PropertyChanged name.
    /// </summary>
    public static IObservable<CollectionChangedData<TItem>> CollectionItemsChange<TItem, TProperty>(
        this ObservableCollection<TItem> collection,
        Expression<Func<TItem, TProperty>> property) where TItem : INotifyPropertyChanged
    {
        var propertyName = property.GetPropertyName();
        return CollectionItemsChange<ObservableCollection<TItem>, TItem>(collection, propName => propName == propertyName);
    }

    private static IObservable<CollectionChangedData<TItem>> CollectionItemsChange<TCollection, TItem>(
        TCollection collection,
        Predicate<string> isPropertyNameRelevant)
        where TCollection : IList<TItem>, INotifyCollectionChanged =>
        Observable.Create<CollectionChangedData<TItem>>(
            o =>
            {
                // Mirrors the items that currently carry a handler, so a Reset can detach them
                // after the collection has already lost them.
                var trackedItems = new List<INotifyPropertyChanged>();
                // Attaching before the event subscription starts means items present at subscribe
                // time are tracked from the start.
                AttachHandlers(collection);

                // Emits only for relevant property names, wrapping the sender as the changed item.
                void ItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
                {
                    if (isPropertyNameRelevant(e.PropertyName))
                    {
                        var itemChange = new CollectionChangedData<TItem>((TItem)sender!);
                        o.OnNext(itemChange);
                    }
                }

                void AttachHandlers(IEnumerable<TItem> items)
                {
                    // OfType skips null entries, so null items get no handler and are never
                    // tracked.
                    foreach (var item in items.OfType<INotifyPropertyChanged>())
                    {
                        trackedItems.Add(item);
                        item.PropertyChanged += ItemPropertyChanged;
                    }
                }

                void DetachHandlers(IEnumerable<TItem> items)
                {
                    foreach (var item in items.OfType<INotifyPropertyChanged>())
                    {
                        item.PropertyChanged -= ItemPropertyChanged;
                        trackedItems.Remove(item);
                    }
                }

                // FromEventPattern adds one CollectionChanged handler for this subscriber. Finally
                // detaches item handlers from the collection's current contents when the sequence
                // ends or is disposed.
                var subscription = Observable
                    .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => collection.CollectionChanged += h,
                        h => collection.CollectionChanged -= h)
                    .Finally(() => DetachHandlers(collection))
                    .Select(e => e.EventArgs)
                    .Subscribe(e =>
                    {
                        // A Reset gives no old items, so the handlers are removed by walking
                        // trackedItems instead of the event args.
                        if (e.Action == Reset)
                        {
                            // Remove all handlers and add them back
                            // Produce result for: existing items reset
                            foreach (var item in trackedItems)
                            {
                                item.PropertyChanged -= ItemPropertyChanged;
                            }

                            // The change data is built from the items tracked before the reset and
                            // from the collection as it is now.
                            var itemsChange = new CollectionChangedData<TItem>(trackedItems, collection);
                            trackedItems.Clear();
                            // Re-attaching from the collection itself picks up whatever it holds
                            // after the reset.
                            AttachHandlers(collection);
                            o.OnNext(itemsChange);
                        }
                        else
                        {
                            // Remove or add requested handlers	
                            var itemsChange = new CollectionChangedData<TItem>(e);
                            // Old items are detached before new ones are attached, so an item
                            // present in both lists ends up with exactly one handler.
                            DetachHandlers(itemsChange.OldItems);
                            AttachHandlers(itemsChange.NewItems);
                            o.OnNext(itemsChange);
                        }
                    });

                return subscription;
            });

    /// <summary>
    /// Recurses to the innermost member first, so for p.A.B it yields p =&gt; p.A and then p =&gt;
    /// p.B. Each lambda takes the type that declares that step as its parameter.
    /// </summary>
    private static IEnumerable<LambdaExpression> GetPropertyExpressions(MemberExpression? expr)
    {
        if (expr == null) yield break;
        foreach (var x in GetPropertyExpressions(expr.Expression as MemberExpression))
        {
            yield return x;
        }

        var p = Expression.Parameter(expr.Expression?.Type!, "p");
        yield return Expression.Lambda(Expression.Property(p, (PropertyInfo)expr.Member), p);
    }

    /// <summary>
    /// Keeps one subscription per element, created by subscribeAction, in a dictionary keyed by the
    /// element. All inner subscriptions push into the one outer observer.
    /// </summary>
    private static IObservable<TResult> ObserveElementCore<TCollection, TElement, TResult>(
        TCollection source,
        Func<TElement, IObserver<TResult>, IDisposable> subscribeAction)
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
        where TElement : class
        => Observable.Create<TResult>(
            observer =>
            {
                var subscriptionCache = new Dictionary<object, IDisposable>();
                // Current elements are subscribed before listening for changes, so their values
                // flow from the start.
                Initialize(source);

                var disposable = source.CollectionChangedAsObservable().Subscribe(x =>
                {
                    switch (x.Action)
                    {
                        // Old items are disposed and removed before new ones are added. For a
                        // Replace of a with b, a's subscription ends first and then b is
                        // subscribed, so re-inserting the same instance does not collide in the
                        // dictionary.
                        case Replace:
                        case Remove:
                            foreach (var item in x.OldItems!.Cast<TElement>())
                            {
                                subscriptionCache[item].Dispose();
                                subscriptionCache.Remove(item);
                            }

                            break;
                    }

                    // Move falls through both switches, since it changes positions but not which
                    // elements are present.
                    switch (x.Action)
                    {
                        case Replace:
                        case Add:
                            var added = x.NewItems!.Cast<TElement>();
                            Initialize(added);
                            break;
                    }

                    // A Reset drops every cached subscription and rebuilds the cache from the
                    // collection's current contents.
                    if (x.Action == Reset)
                    {
                        ClearSubscription();
                        Initialize(source);
                    }
                });

                // Collection events are detached first, so no change can add to the cache while it
                // is being cleared.
                return Disposable.Create(() =>
                {
                    disposable.Dispose();
                    ClearSubscription();
                });

                void Initialize(IEnumerable<TElement> elements)
                {
                    foreach (var item in elements)
                    {
                        var subscription = subscribeAction(item, observer);
                        // Dictionary.Add throws ArgumentException if the same element instance is
                        // already a key.
                        subscriptionCache.Add(item, subscription);
                    }
                }

                // Disposes every inner subscription, then empties the cache so it matches the
                // elements now subscribed.
                void ClearSubscription()
                {
                    foreach (var dispose in subscriptionCache.Values)
                    {
                        dispose.Dispose();
                    }

                    subscriptionCache.Clear();
                }
            });
}
