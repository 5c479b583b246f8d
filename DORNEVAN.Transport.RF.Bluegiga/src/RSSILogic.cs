/*
 * Smooths a stream of RSSI readings and republishes them, switching to offlineRssi when readings
 * stop. Each reading feeds the filter and, through Switch, starts a fresh 5.5 s race between the
 * next reading and a timer. Subscribers see initialRssi at once, then the latest value at most
 * once per 2.5 s.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DORNEVAN.Transport.RF.Bluegiga
{
    internal sealed class RSSILogic : IObservable<sbyte>, IDisposable
    {
        private static readonly TimeSpan Throttling = TimeSpan.FromMilliseconds(2_500);
        private static readonly TimeSpan Timeout = TimeSpan.FromMilliseconds(5_500);

        private short accumulation;
        private sbyte lastValue;

        private readonly Subject<System.Reactive.Unit> qosPending = new();
        private readonly Subject<sbyte> qosValue = new();
        private readonly sbyte initialRssi;
        private readonly BehaviorSubject<sbyte> qos;
        private readonly IDisposable rssiDisposable;
        private readonly IDisposable pendingQoSDisposable;
        public bool IsDisposed { get; private set; }

        public RSSILogic(IObservable<sbyte> rssi, sbyte initialRssi, sbyte offlineRssi)
        {
            this.initialRssi = initialRssi;
            accumulation = (short)(initialRssi * 9);
            lastValue = initialRssi;
            qos = new BehaviorSubject<sbyte>(initialRssi);

            // The reading that arms a race is pushed before that race exists, so it is not
            // filtered; the next reading wins the race and is filtered. So the very first reading,
            // and the first one after a timeout, only re-arm the wait.
            pendingQoSDisposable = qosPending.Select(_ => qosValue.Select(e => Filter(e)).Amb(Observable.Timer(Timeout).Select(_ => offlineRssi))).Switch().Subscribe(e => qos.OnNext(e));

            rssiDisposable = rssi.Subscribe(newQos =>
            {
                // new value
                qosValue.OnNext(newQos);
                // track to feedback
                qosPending.OnNext(System.Reactive.Unit.Default);
            });
        }

        public void Dispose()
        {
            if (IsDisposed) return;

            OnDisposing(disposing: true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        public IDisposable Subscribe(IObserver<sbyte> observer)
        {
            
            return
                qos
                .Sample(Throttling)
                .StartWith(initialRssi)
                .Subscribe(observer);
        }

        private void OnDisposing(bool disposing)
        {
            // Completing qos first ends each subscriber's stream before the upstream subscriptions
            // are dropped.
            qos.OnCompleted();
            qos.Dispose();
            rssiDisposable.Dispose();
            pendingQoSDisposable.Dispose();
        }

        private sbyte Filter(sbyte input)
        {
            // accumulation holds nine times the current output, so each step moves the output one
            // ninth toward the input. Example starting from -60: accumulation is -540; an input of
            // -51 gives -531 and an output of -59, because the division truncates toward zero.
            accumulation = (short)(accumulation - lastValue + input);
            lastValue = (sbyte)(accumulation / 9);
            return lastValue;
        }
    }
}
