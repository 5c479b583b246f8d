using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Ui.Internal;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    ///     Read only bindable property without validation. Its value comes from the source, if any,
    ///     else it keeps the initial value.
    /// </summary>
    /// <typeparam name="T">Property type.</typeparam>
    public class LightweightObservableOneWayProperty<T> : IObservableOneWayProperty<T>, IObserverLinkedList<T>
    {
        private readonly IEqualityComparer<T> equalityComparer;
        private readonly IDisposable sourceDisposable;
        private readonly PropertyMode mode;

        /// <summary>
        /// Subscribers form a doubly linked list from root to last, so unlinking one through
        /// UnsubscribeNode takes constant time.
        /// </summary>
        private ObserverNode<T>? root;
        private ObserverNode<T>? last;
        private T latestValue;

        public event PropertyChangedEventHandler? PropertyChanged;

        public LightweightObservableOneWayProperty(IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyModePermutations.Default, IEqualityComparer<T>? equalityComparer = null)
        {
            RaiseEventScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
            latestValue = initialValue;
            this.mode = mode;
            this.equalityComparer = equalityComparer ?? EqualityComparer<T>.Default;
            sourceDisposable = Disposable.Empty;
        }

        public LightweightObservableOneWayProperty(IObservable<T> source, IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyModePermutations.Default, IEqualityComparer<T>? equalityComparer = null)
            : this(scheduler, initialValue, mode, equalityComparer)
        {
            // Subscribing in the constructor means a source that emits at once sets the value
            // before the constructor returns; with DistinctUntilChanged an emission equal to
            // initialValue is dropped.
            sourceDisposable = source.Subscribe(SetValueIfChanged);
        }

        public IScheduler RaiseEventScheduler { get; }

        public bool IsDisposed { get; private set; }

        public T Value => latestValue;

        object IObservableOneWayProperty.Value => Value;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (IsDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            if (mode.HasFlagFast(PropertyMode.RaiseLatestValueOnSubscribe))
            {
                observer.OnNext(latestValue);
            }

            // Appended at the tail, so observers are notified in subscription order.
            var node = new ObserverNode<T>(this, observer);
            if (root == null)
            {
                root = last = node;
            }
            else
            {
                last!.Next = node;
                node.Previous = last;
                last = node;
            }

            return node;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // Set before observers complete, so re-entrant calls from OnCompleted already see the
            // disposed state.
            IsDisposed = true;
            var node = root;
            root = last = null;
            while (node != null)
            {
                node.OnCompleted();
                node = node.Next;
            }

            sourceDisposable.Dispose();
        }

        /// <summary>
        /// With DistinctUntilChanged an equal value is dropped; otherwise observers get it at once
        /// and PropertyChanged is raised on the scheduler.
        /// </summary>
        protected void SetValueIfChanged(T value)
        {
            if (mode.HasFlagFast(PropertyMode.DistinctUntilChanged) && equalityComparer.Equals(latestValue, value))
            {
                return;
            }

            // Stored before the disposed check, so after Dispose a setter still changes Value
            // while nobody is notified.
            latestValue = value;
            if (IsDisposed)
            {
                return;
            }

            var node = root;
            while (node != null)
            {
                node.OnNext(value);
                node = node.Next;
            }

            // The static lambda takes the instance as state, avoiding a closure; because it runs
            // later, a handler reading Value may see a newer value.
            RaiseEventScheduler.Schedule(this, static (_, self) =>
            {
                self.PropertyChanged?.Invoke(self, PropertyChangedEventArgsCache.Instance.Get(nameof(Value)));
                return EmptyDisposable.Default;
            });
        }

        void IObserverLinkedList<T>.UnsubscribeNode(ObserverNode<T> node)
        {
            // The removed node keeps its own Next, so a notification walk standing on it can still
            // step forward.
            if (node == root) root = node.Next;
            if (node == last) last = node.Previous;
            if (node.Previous != null) node.Previous.Next = node.Next;
            if (node.Next != null) node.Next.Previous = node.Previous;
        }
    }
}
