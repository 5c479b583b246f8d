/*
 * Publishes a device's quality-of-signal readings as an observable whose subscribers first get the
 * latest value, starting with the device's initial quality. Devices without RSSI have their raw
 * readings forwarded unchanged. For RSSI devices, each reading feeds a ten-sample block average
 * and also opens a wait of the given timeout; if no further reading arrives before the wait ends,
 * the device's offline quality is published. Dispose completes and releases the subjects and
 * subscriptions once, and later calls do nothing.
 */
using DORNEVAN.Transport;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal sealed class QualityOfSignalLogic : IObservable<sbyte>, IDisposable
    {
        private const sbyte DefaultQoSAverage = 10;

        private readonly BehaviorSubject<sbyte> qos;
        private readonly Subject<Unit> qosPending;
        private readonly Subject<sbyte> qosValue;
        private readonly IDisposable rssiDisposable;
        private readonly IDisposable pendingQoSDisposable;
        private readonly sbyte rssiAveragingCount;

        private sbyte AveragedQoS { get; set; }

        public sbyte QoSAveragingCount
        {
            get => rssiAveragingCount;
            private init
            {
                rssiAveragingCount = value;
                QoSAveragingSum = 0;
                QoSAveragingIndex = 0;
            }
        }

        private int QoSAveragingSum { get; set; }

        private int rssiAveragingIndex;

        private int QoSAveragingIndex
        {
            get => rssiAveragingIndex;
            set
            {
                rssiAveragingIndex = value;
                if (value == QoSAveragingCount)
                {
                    // Ten readings summing to -605 give an average of -60, because integer
                    // division truncates toward zero. The sum is an int, so adding sbyte readings
                    // cannot overflow it.
                    AveragedQoS = (sbyte)(QoSAveragingSum / QoSAveragingCount);
                    QoSAveragingSum = 0;
                    // Setting the field rather than the property avoids re-entering this setter.
                    rssiAveragingIndex = 0;
                }
            }
        }

        public bool IsDisposed { get; private set; }

        public QualityOfSignalLogic(ILowLevelDevice lowLevelDevice,
            TimeSpan timeout)
        {
            if (lowLevelDevice is null) throw new ArgumentNullException(nameof(lowLevelDevice));

            qos = new BehaviorSubject<sbyte>(lowLevelDevice.InitialQualityOfSignal);
            qosPending = new Subject<Unit>();
            qosValue = new Subject<sbyte>();

            var offlineQoS = lowLevelDevice.OfflineQualityOfSignal;

            AveragedQoS = lowLevelDevice.InitialQualityOfSignal;
            QoSAveragingCount = DefaultQoSAverage;
            QoSAveragingSum = 0;
            QoSAveragingIndex = 0;

            if (lowLevelDevice.HasRSSIQualityOfSignal)
            {
                pendingQoSDisposable = qosPending
                    .Select(_ =>
                    {
                        var valueReceived = qosValue.Select(e => e);
                        // Amb keeps whichever source emits first: a reading pushed to qosValue
                        // before the timer fires wins, and otherwise the offline value does.
                        // Switch drops the previous wait whenever a new one begins.
                        var valueTimeout = Observable.Timer(timeout).Select(_ => offlineQoS);

                        return valueReceived.Amb(valueTimeout);
                    })
                    .Switch()
                    .Subscribe(e =>
                    {
                        qos.OnNext(e);
                    });

                rssiDisposable = lowLevelDevice.QualityOfSignal.Subscribe((newQos) =>
                {
                    var currentQos = AveragedQoS;
                    QoSAveragingSum += newQos;
                    QoSAveragingIndex++;
                    // While the previous average equals the offline value, the raw reading is
                    // sent; otherwise the average is sent, which may have just been recomputed
                    // above. Sending before signalling qosPending lets the wait opened by the
                    // previous reading receive this value. When no wait is listening, as for the
                    // very first reading, the value is not published.
                    qosValue.OnNext(currentQos == offlineQoS ? newQos : AveragedQoS);
                    qosPending.OnNext(Unit.Default);
                });
            }
            else
            {
                // Without RSSI, raw values are published to qos directly.
                pendingQoSDisposable = Disposable.Empty;

                rssiDisposable = lowLevelDevice.QualityOfSignal.Subscribe(e =>
                {
                    qos.OnNext(e);
                });
            }
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            OnDisposing(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        public IDisposable Subscribe(IObserver<sbyte> observer)
        {
            return qos.Subscribe(observer);
        }

        private void OnDisposing(bool disposing)
        {
            qosPending.OnCompleted();
            qosPending.Dispose();

            qosValue.OnCompleted();
            qosValue.Dispose();

            qos.OnCompleted();
            qos.Dispose();

            rssiDisposable.Dispose();
            pendingQoSDisposable.Dispose();
        }
    }
}
