/*
 * Turns a source stream into a read-only bindable value. The constructor wraps the source in a
 * published observable and connects it at once. Each source value that differs from the cached
 * value is stored, PropertyChanged is scheduled on the given scheduler, and the value is then
 * forwarded to current subscribers. Subscribers share that single source subscription and get no
 * replay of earlier values. Dispose disconnects from the source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    ///     Read only bindable ReactiveProperty.
    /// </summary>
    /// <typeparam name="T">Stream type</typeparam>
    public class ProxyObservableOneWayProperty<T> : IObservableOneWayProperty<T>
    {
        private readonly IConnectableObservable<T> internalObservable;
        private readonly IScheduler scheduler;
        private readonly IEqualityComparer<T> equalityComparer;
        private readonly IDisposable disposable;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Starts at default. A first source value equal to default, such as int 0, is therefore
        /// treated as unchanged and is not pushed.
        /// </summary>
        private T value = default(T);

        public ProxyObservableOneWayProperty(IObservable<T> source, IScheduler scheduler, IEqualityComparer<T> equalityComparer = null)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler)); // require thread awareness.
            this.equalityComparer = equalityComparer ?? EqualityComparer<T>.Default;
            internalObservable = Observable.Create<T>(obs =>
                {
                    var disposable = source.Subscribe(e =>
                        {
                            // Compares with the cached value, so a run of equal values yields only
                            // its first.
                            if (this.equalityComparer.Equals(value, e)) return;

                            // The value is stored before OnNext, so subscribers that read Value
                            // during their callback see the new value.
                            PushValue(e);
                            obs.OnNext(e);
                        });

                    return Disposable.Create(() =>
                    {
                        obs.OnCompleted();
                        disposable.Dispose();
                    });
                })
                .Publish();

            // The source is subscribed during construction. Values that arrive before anyone
            // subscribes still update Value.
            this.disposable = internalObservable.Connect();
        }

        public T Value => value;

        object IObservableOneWayProperty.Value => Value;

        public void Dispose()
        {
            if (IsDisposed) return;
            disposable.Dispose();
            IsDisposed = true;
        }

        /// <summary>
        /// A subscriber receives only values that arrive after it subscribes. It can read the
        /// current value through Value.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer) => internalObservable.Subscribe(observer);

        private void PushValue(T value)
        {
            this.value = value;
            Scheduler.Schedule(scheduler, () =>
            {
                // The handler is read when the scheduled work runs, so a handler attached after
                // the set but before that moment is still called.
                var handler = PropertyChanged;
                var args = PropertyChangedEventArgsCache.Instance.Get(nameof(Value));
                if (handler == null) return;
                handler.Invoke(this, args);
            });
        }
    }
}
