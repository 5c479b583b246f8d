/*
 * Gathers (stage, status) pairs that callers push through PushStageStatus into one Subject and
 * exposes them in three ways. Subscribe and CurrentStageStatus give the raw pairs. Faulted and
 * Cancelled are boolean streams that say whether each pushed status is Faulted or Cancelled,
 * observed on the injected scheduler and not on the pushing thread. The subject and both boolean
 * streams are published and connected in the constructor, and Dispose completes the subject and
 * releases those connections.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench
{
    internal class AsyncStageController<TStage> : IDisposable, IObservable<(TStage stage, StageStatus status)>
    {
        readonly IScheduler scheduler;
        /// <summary>
        /// A plain Subject keeps no current value, so subscribers see only pairs pushed after they
        /// subscribe.
        /// </summary>
        readonly Subject<(TStage stage, StageStatus status)> currentStageStatusSubject;
        readonly IDisposable currentStageStatusDisposable;
        readonly IDisposable faultedConnectDisposable;
        readonly IDisposable cancelledConnectDisposable;
        bool isDisposed;

        public IObservable<(TStage stage, StageStatus status)> CurrentStageStatus
            => currentStageStatusSubject;

        public IObservable<bool> Faulted { get; }
        public IObservable<bool> Cancelled { get; }

        public AsyncStageController(IScheduler scheduler)
        {
            this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
            currentStageStatusSubject = new Subject<(TStage stage, StageStatus status)>();

            // Each subscriber gets its own ObserveOn subscription to the subject. The value is
            // true only for Faulted and false for any other status, so pushing (s, Faulted) and
            // then (s, Done) yields true and then false.
            Faulted = Observable.Create<bool>(obs =>
            {
                var itself = currentStageStatusSubject.ObserveOn(scheduler)
                    .Subscribe(e =>
                    {
                        obs.OnNext(e.status == StageStatus.Faulted);
                    });

                // Disposing a subscription completes that observer before detaching it from the
                // subject.
                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    itself.Dispose();
                });
            });

            Cancelled = Observable.Create<bool>(obs =>
            {
                var itself = currentStageStatusSubject.ObserveOn(scheduler)
                    .Subscribe(e =>
                    {
                        obs.OnNext(e.status == StageStatus.Cancelled);
                    });

                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    itself.Dispose();
                });
            });

            currentStageStatusDisposable = currentStageStatusSubject.Publish().Connect();
            // Connecting here keeps one subscription to each boolean stream open until OnDispose,
            // in addition to any made by callers.
            faultedConnectDisposable = Faulted.Publish().Connect();
            cancelledConnectDisposable = Cancelled.Publish().Connect();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            OnDispose();
            isDisposed = true;
            GC.SuppressFinalize(this);
        }

        public IDisposable Subscribe(IObserver<(TStage stage, StageStatus status)> observer)
            => currentStageStatusSubject.Subscribe(observer);

        public void PushStageStatus(TStage stage, StageStatus status)
        {
            // Direct subscribers receive the pair on the caller's thread, while Faulted and
            // Cancelled deliver it through the scheduler.
            currentStageStatusSubject.OnNext((stage, status));
        }

        protected virtual void OnDispose()
        {
            // The subject is completed before the connections are released, so subscribers still
            // receive the completion.
            currentStageStatusSubject.OnCompleted();
            currentStageStatusDisposable.Dispose();
            cancelledConnectDisposable.Dispose();
            faultedConnectDisposable.Dispose();
        }
    }
}
