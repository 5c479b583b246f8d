/*
 * Holds a two-way bindable value and delivers every accepted set in three ways. It feeds the
 * validation stream, calls each observer synchronously through a hand-kept doubly linked list of
 * nodes, and schedules PropertyChanged on RaiseEventScheduler. Validators registered through
 * SetValidateNotifyError all read that validation stream. Their latest results are combined,
 * flattened into one error sequence and stored as the current errors. ErrorsChanged and HasErrors
 * notifications are then scheduled and the errors observable is updated. Dispose marks the mode
 * with a sentinel, completes every observer and releases the source, validation and error
 * subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Disposables;
using DORNEVAN.Reactive.Ui.Internal;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    ///     Two-way bindable ReactiveProperty.
    /// </summary>
    /// <typeparam name="T">Property type.</typeparam>
    public sealed class ObservableTwoWayProperty<T> : IObservableTwoWayProperty<T>, IObserverLinkedList<T>
    {
        /// <summary>
        /// Written into `mode` on disposal. IsDisposed compares for exact equality with it, so the
        /// normal option flags stop applying once the property is disposed.
        /// </summary>
        private const int IsDisposedFlagNumber = 512;

        /// <summary>
        /// Fed by SetValue and ForceValidate, and used as the input of every validator.
        /// </summary>
        private readonly Subject<T> validationTrigger = new Subject<T>();

        private readonly IEqualityComparer<T> equalityComparer;
        private readonly IDisposable sourceDisposable;
        /// <summary>
        /// Each registration assigns a new combined subscription here, which disposes the one
        /// before it.
        /// </summary>
        private readonly SerialDisposable validateNotifyErrorSubscription = new SerialDisposable();

        /// <summary>
        /// Created on first use and seeded with the errors current at that moment, so a new
        /// subscriber to ObserveErrorChanged gets the current state at once.
        /// </summary>
        private readonly Lazy<BehaviorSubject<IEnumerable>> errorsTrigger;
        /// <summary>
        /// Keeps every validator. Each new registration rebuilds the pipeline from all of them,
        /// which calls every validator function again.
        /// </summary>
        private readonly Lazy<List<Func<IObservable<T>, IObservable<IEnumerable>>>> validatorStore = new Lazy<List<Func<IObservable<T>, IObservable<IEnumerable>>>>();

        /// <summary>
        /// Head and tail of the observer list. Subscribe appends to the tail, and UnsubscribeNode
        /// unlinks a node.
        /// </summary>
        private ObserverNode<T> root;
        private ObserverNode<T> last;
        private PropertyMode mode;
        /// <summary>
        /// A null value means there are no errors. HasErrors only tests for null.
        /// </summary>
        private IEnumerable currentErrors;

        private T latestValue; // last raised value, if event explicitly occured latest value is old...

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public ObservableTwoWayProperty(IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T> equalityComparer = null)
        {
            RaiseEventScheduler = scheduler;
            latestValue = initialValue;
            this.equalityComparer = equalityComparer ?? EqualityComparer<T>.Default;
            this.mode = mode;
            sourceDisposable = Disposable.Empty;
            errorsTrigger = new Lazy<BehaviorSubject<IEnumerable>>(() => new BehaviorSubject<IEnumerable>(GetErrors(null)));
        }

        public ObservableTwoWayProperty(IObservable<T> source, IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T> equalityComparer = null)
            : this(scheduler, initialValue, mode, equalityComparer)
        {
            // Source values go through the Value setter, so the distinct check and all
            // notifications apply to them. The subscription lasts until Dispose.
            sourceDisposable = source.Subscribe(v => Value = v);
        }

        public IScheduler RaiseEventScheduler { get; }

        public bool IsDisposed => mode == (PropertyMode)IsDisposedFlagNumber;

        public bool IsDistinctUntilChanged => (mode & PropertyMode.DistinctUntilChanged) == PropertyMode.DistinctUntilChanged;

        public bool IsRaiseLatestValueOnSubscribe => (mode & PropertyMode.RaiseLatestValueOnSubscribe) == PropertyMode.RaiseLatestValueOnSubscribe;

        public bool IsIgnoreInitialValidationError => (mode & PropertyMode.IgnoreInitialValidationError) == PropertyMode.IgnoreInitialValidationError;

        public bool HasErrors => currentErrors != null;

        /// <summary>
        /// Because the errors subject replays its latest value, this yields the current HasErrors
        /// as soon as it is subscribed.
        /// </summary>
        public IObservable<bool> ObserveHasErrors => ObserveErrorChanged.Select(_ => HasErrors);

        public IObservable<IEnumerable> ObserveErrorChanged => errorsTrigger.Value.AsObservable();

        public T Value
        {
            get => latestValue; // return latestValue instead of source.Value
            set
            {
                // With DistinctUntilChanged set, a value equal to latestValue under the comparer
                // is dropped. For example, setting 5 when the value is already 5 notifies no one.
                // Without the flag, every set goes through.
                if (IsDistinctUntilChanged &&
                    (equalityComparer.Equals(latestValue, value)))
                {
                    return;
                }

                SetValue(value);
            }
        }

        object IObservableTwoWayProperty.Value
        {
            get => Value;
            // The cast throws when the object is not a T.
            set => Value = (T)value;
        }

        object IObservableOneWayProperty.Value => Value;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Once disposed, a new observer is completed at once and gets nothing.
            if (IsDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            if (IsRaiseLatestValueOnSubscribe)
            {
                // The replay happens before the node is linked, so the observer sees the current
                // value first and afterwards only later sets.
                observer.OnNext(latestValue);
            }

            var node = new ObserverNode<T>(this, observer);
            if (root == null)
            {
                root = last = node;
            }
            else
            {
                last.Next = node;
                node.Previous = last;
                last = node;
            }

            // The node itself is handed back as the subscription handle.
            return node;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            var node = root;
            // The list is detached and the sentinel is set before any observer completes. A
            // Subscribe or SetValue made from inside OnCompleted therefore already sees the
            // property as disposed.
            root = last = null; // clear node.
            mode = (PropertyMode)IsDisposedFlagNumber;

            while (node != null)
            {
                node.OnCompleted();
                node = node.Next;
            }

            validationTrigger.Dispose();
            sourceDisposable.Dispose();
            validateNotifyErrorSubscription.Dispose();
            // The errors subject is only completed if it exists, so disposal does not create it.
            if (errorsTrigger.IsValueCreated)
            {
                errorsTrigger.Value.OnCompleted();
                errorsTrigger.Value.Dispose();
            }
        }

        /// <summary>
        /// Runs the validators on the current value again without notifying value observers.
        /// </summary>
        public void ForceValidate() => validationTrigger.OnNext(latestValue);

        /// <summary>
        /// Skips the distinct check, so observers, validators and PropertyChanged all receive the
        /// unchanged value again.
        /// </summary>
        public void ForceNotify() => SetValue(latestValue);

        /// <summary>
        /// Splices the node out and moves root or last when the node was at either end. For
        /// example, removing B from A&lt;-&gt;B&lt;-&gt;C leaves A.Next = C and C.Previous = A. The
        /// removed node keeps its own Next, so a traversal sitting on it can still move on.
        /// </summary>
        void IObserverLinkedList<T>.UnsubscribeNode(ObserverNode<T> node)
        {
            if (node == root)
            {
                root = node.Next;
            }

            if (node == last)
            {
                last = node.Previous;
            }

            if (node.Previous != null)
            {
                node.Previous.Next = node.Next;
            }

            if (node.Next != null)
            {
                node.Next.Previous = node.Previous;
            }
        }

        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<IObservable<T>, IObservable<IEnumerable>> validator)
        {
            validatorStore.Value.Add(validator);
            var validationObservables = validatorStore.Value
                .Select(x => x(IsIgnoreInitialValidationError ? validationTrigger : validationTrigger.StartWith(latestValue)))
                .ToArray();

            // CombineLatest emits only after every validator has produced at least one result, and
            // then on every later result.
            validateNotifyErrorSubscription.Disposable = validationObservables.CombineLatest()
                .Select(xs =>
                {
                    if (xs.Count == 0) return null;
                    if (xs.All(x => x == null)) return null;
                    // Strings are taken whole rather than enumerated as characters. Other non-null
                    // results are flattened. For example, "Required" together with a list
                    // {"A","B"} gives "Required","A","B". If every result is null, the outcome is
                    // null, meaning no errors.
                    var errorsOfStrings = xs.OfType<string>().Where(x => x != null);
                    var errors = xs.Where(x => x is not string).Where(x => x != null).SelectMany(x => x.Cast<object>()); // IEnumerable support
                    return errorsOfStrings.Concat(errors);
                })
                .Subscribe(x =>
                {
                    var before = HasErrors;
                    currentErrors = x;
                    var after = HasErrors;
                    // ErrorsChanged is scheduled only if a handler is attached at this moment. The
                    // HasErrors notification is raised only when the null state flips.
                    if (ErrorsChanged != null)
                    {
                        RaiseEventScheduler.Schedule(this, (sched, self) =>
                        {
                            self.ErrorsChanged?.Invoke(self, DataErrorsChangedEventArgsCache.Instance.Get(nameof(Value)));
                            return EmptyDisposable.Default;
                        });
                    }

                    if (before != after)
                    {
                        RaiseEventScheduler.Schedule(this, (sched, self) =>
                        {
                            self.NotifyPropertyChanged(nameof(HasErrors));
                            return EmptyDisposable.Default;
                        });
                    }

                    // The errors observable is updated synchronously, before the scheduled events
                    // run.
                    errorsTrigger.Value.OnNext(x);
                });

            return this;
        }

        /// <summary>
        /// A string is itself an IEnumerable, so the cast keeps each message as one entry.
        /// </summary>
        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<IObservable<T>, IObservable<string>> validator) => SetValidateNotifyError(x => validator(x).Cast<IEnumerable>());

        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<T, Task<IEnumerable>> validator) => SetValidateNotifyError(xs => xs.SelectMany(x => validator(x)));

        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<T, Task<string>> validator) => SetValidateNotifyError(xs => xs.SelectMany(x => validator(x)));

        /// <summary>
        /// This Rx overload cancels the token when the validation subscription is disposed, for
        /// example when another validator is registered or the property is disposed.
        /// </summary>
        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<T, CancellationToken, Task<string>> validator) => SetValidateNotifyError(xs => xs.SelectMany((x, ct) => validator(x, ct)));

        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<T, IEnumerable> validator) => SetValidateNotifyError(xs => xs.Select(x => validator(x)));

        public ObservableTwoWayProperty<T> SetValidateNotifyError(Func<T, string> validator) => SetValidateNotifyError(xs => xs.Select(x => validator(x)));

        /// <summary>
        /// The property name is ignored, because this object carries errors for its single Value.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) => currentErrors;

        /// <summary>
        /// Any value equal to default prints "null". For example, an int 0 gives "null" and 5 gives
        /// "{Int32:5}".
        /// </summary>
        public override string ToString() => Equals(latestValue, default(T)) ? "null" : "{" + latestValue.GetType().Name + ":" + latestValue.ToString() + "}";

        private void SetValue(T value) // Direct SetValue when latest value not equals value
        {
            // The value is stored even after disposal, but nothing is notified then.
            latestValue = value;

            if (IsDisposed)
            {
                return;
            }

            validationTrigger.OnNext(value);
            OnNextAndRaiseValueChanged(ref value);
        }

        /// <summary>
        /// Observers run synchronously on the caller's thread. Only PropertyChanged goes through
        /// the scheduler, with this object passed as state to the scheduled callback.
        /// </summary>
        private void OnNextAndRaiseValueChanged(ref T value)
        {
            // OnNext
            var node = root;
            while (node != null)
            {
                node.OnNext(value);
                node = node.Next;
            }

            // PropertyChanged
            RaiseEventScheduler.Schedule(this, (sched, self) =>
            {
                self.NotifyPropertyChanged(nameof(Value));
                return EmptyDisposable.Default;
            });
        }

        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(property));
        }
    }
}
