/*
 * Runs one stage through a fixed order of subclass hooks and pushes every status change to a
 * BehaviorSubject that observers read through StatusChanged. StartAsync first pushes Initial, then
 * either cancels at once or calls OnStart, pushes Scheduled, awaits OnRunning and maps its
 * StageResult to the matching hook and final status. That final status is both pushed and returned
 * to the caller. Reset only pushes Initial again. StartAsync and Reset throw once disposed, while
 * Dispose may be called any number of times.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench
{
    /// <summary>
    /// Runs one stage of a staged device operation and reports its progress through StatusChanged.
    /// Subclasses supply the hooks: OnStart, then OnRunning, then OnDone, OnCancelled or OnError
    /// depending on the result.
    /// </summary>
    public abstract class AbstractAsyncStage<TStageGroup> : IAsyncStage<TStageGroup>, IDisposable
    {
        /// <summary>
        /// Holds the latest status, so any new subscriber to StatusChanged receives the current
        /// value at once, starting with Initial.
        /// </summary>
        readonly BehaviorSubject<StageStatus> statusChangedSubject;
        readonly IDisposable statusChangedDisposable;
        bool isDisposed;

        public IObservable<StageStatus> StatusChanged
            => statusChangedSubject;

        public TStageGroup CurrentStage { get; }

        protected AbstractAsyncStage(TStageGroup stageGroup)
        {
            statusChangedSubject = new BehaviorSubject<StageStatus>(StageStatus.Initial);
            // The connection handle is kept so that OnDispose can release it together with the
            // subject.
            statusChangedDisposable = statusChangedSubject.Publish().Connect();
            CurrentStage = stageGroup;
        }

        public void Dispose()
        {
            // Repeated calls return here, so the subject is completed and disposed only once.
            if (isDisposed)
            {
                return;
            }

            OnDispose(true);
            isDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose(bool disposing)
        {
            // Completing before disposing lets current subscribers see the end of the status
            // stream.
            statusChangedSubject.OnCompleted();
            statusChangedDisposable.Dispose();
            statusChangedSubject.Dispose();
        }

        public async ValueTask<StageStatus> StartAsync(bool unscheduled, CancellationToken ct)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(AbstractAsyncStage<TStageGroup>));
            }

            // Initial is pushed on every start, so a stage run again after Done or Faulted shows
            // the reset first.
            statusChangedSubject.OnNext(StageStatus.Initial);
            // An unscheduled stage or an already cancelled token skips OnStart and OnRunning; only
            // OnCancelled runs and Cancelled is returned.
            if (ct.IsCancellationRequested || unscheduled)
            {
                return await StageCancelled().FreeContext();
            }

            // For example, if OnRunning returns Error, observers see Initial, Scheduled and then
            // Faulted, and Faulted is returned.
            var result = await StageRunning(ct).FreeContext();
            StageStatus status;
            switch (result)
            {
                case StageResult.Error:
                    status = await StageError().FreeContext();
                    break;
                case StageResult.Canceled:
                    status = await StageCancelled().FreeContext();
                    break;
                case StageResult.Success:
                    // On success OnDone is awaited before the Done status is pushed.
                    await OnDone().FreeContext();
                    status = StageDone();
                    break;
                default:
                    // A result outside the three handled values throws here without pushing a
                    // final status, so observers are left at Scheduled.
                    throw new InvalidOperationException($"Unexpected stage result: {result}.");
            }

            return status;
        }

        public void Reset()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(AbstractAsyncStage<TStageGroup>));
            }

            statusChangedSubject.OnNext(StageStatus.Initial);
        }

        protected abstract ValueTask OnStart();
        protected abstract ValueTask<StageResult> OnRunning(CancellationToken ct);
        protected abstract ValueTask OnCancelled();
        protected abstract ValueTask OnError();
        protected abstract ValueTask OnDone();

        private async ValueTask<StageResult> StageRunning(CancellationToken ct)
        {
            // Scheduled is pushed only after OnStart completes, so an exception from OnStart
            // leaves the status at Initial.
            await OnStart();
            statusChangedSubject.OnNext(StageStatus.Scheduled);
            return await OnRunning(ct).FreeContext();
        }

        private async ValueTask<StageStatus> StageCancelled()
        {
            // The hook runs before the status is pushed, so observers see Cancelled only once
            // OnCancelled has finished.
            await OnCancelled().FreeContext();
            statusChangedSubject.OnNext(StageStatus.Cancelled);
            return StageStatus.Cancelled;
        }

        private async ValueTask<StageStatus> StageError()
        {
            // As with cancellation, Faulted is pushed only after OnError has completed.
            await OnError().FreeContext();
            statusChangedSubject.OnNext(StageStatus.Faulted);
            return StageStatus.Faulted;
        }

        private StageStatus StageDone()
        {
            statusChangedSubject.OnNext(StageStatus.Done);
            return StageStatus.Done;
        }
    }
}
