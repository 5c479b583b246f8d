/*
 * Polls the device once per timer tick while it learns a button to ignore. It counts down from the
 * timeout carried by the Init response and exposes the remaining count as TimerStatus. Start and
 * cancel coordinate through two flags: a poll marks itself in flight, and a cancel waits for that
 * mark to clear. The cancel then marks itself, so the next poll waits until the Cancell request
 * has been sent.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui.ComponentModel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class IgnoreButtonLearningPopupCancelableViewModel : AbstractCancelableExecutingViewModel<IgnoreButtonLearningResult>
    {
        private const int Timeout = 1000;

        private readonly MediatorService mediator;
        private readonly LightweightObservableTwoWayProperty<int> timerStatus;

        /// <summary>
        /// Set from just before a status poll until after the following tick; OnCancelExecute waits
        /// for it to clear.
        /// </summary>
        private readonly SafeFlag ignoreButtonStatusRequested = new SafeFlag(false);
        /// <summary>
        /// Set while the Cancell request is being sent; the poll loop waits on it before each
        /// request.
        /// </summary>
        private readonly SafeFlag ignoreButtonIsCancelled = new SafeFlag(false);

        public IgnoreButtonLearningPopupCancelableViewModel(MediatorService mediator, IgnoreButtonResponse dto)
        {
            if (dto is null)
            {
                throw new ArgumentNullException(nameof(dto));
            }

            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            timerStatus = new LightweightObservableTwoWayProperty<int>(TaskEx.MainThreadScheduler, dto.Timeout);
        }

        public IObservableOneWayProperty<int> TimerStatus => timerStatus;

        protected override async Task<IgnoreButtonLearningResult> OnStartExecute(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return IgnoreButtonLearningResult.Cancelled;
            }

            using ITaskTimer timerTask = new TaskTimer(Timeout).Start(0);

            // Take reads timerStatus.Value once, so the loop makes at most dto.Timeout passes; for
            // example, 5 gives five polls with the counter going 5, 4, 3, 2, 1, and zero gives
            // none and the Timeout result.
            foreach (var task in timerTask.Take(timerStatus.Value))
            {
                SpinWait.SpinUntil(() => !(bool)ignoreButtonIsCancelled);
                ignoreButtonStatusRequested.Set();

                // Sent with CancellationToken.None, so a poll that has started is not abandoned
                // partway.
                var dtoResponse = await mediator.IgnoreButtonRequest(IgnoreButtonMode.Get, CancellationToken.None).FreeContext();

                if (dtoResponse.Status == IgnoreModeStatus.Timeout || timerStatus.Value == 0)
                {
                    return IgnoreButtonLearningResult.Timeout;
                }

                if (dtoResponse.Status == IgnoreModeStatus.Idle)
                {
                    return IgnoreButtonLearningResult.Failure;
                }

                timerStatus.Value -= 1;
                await task;
                ignoreButtonStatusRequested.Reset();

                // Cancellation is checked only between passes, and breaking out falls through to
                // the Timeout result.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }

            return IgnoreButtonLearningResult.Timeout;
        }

        protected override async Task<IgnoreButtonLearningResult> OnCancelExecute(CancellationToken cancellationToken)
        {
            // Waits for any in-flight poll and its tick to finish before sending Cancell; the
            // request's reply is discarded.
            SpinWait.SpinUntil(() => !(bool)ignoreButtonStatusRequested);
            ignoreButtonIsCancelled.Set();
            _ = await mediator.IgnoreButtonRequest(IgnoreButtonMode.Cancell, cancellationToken).FreeContext();
            ignoreButtonIsCancelled.Reset();

            return IgnoreButtonLearningResult.Cancelled;
        }
    }
}
