/*
 * Runs a settings reset as a modal action while counting down a visible timer. The reset request
 * is started once, and on each timer tick the loop checks how it has finished, ending with
 * Success, Cancelled or Failure. Subclasses choose only the time limit and which flags to reset.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class ResetSettingsBaseExecutingViewModel : AbstractExecutingViewModel
    {
        private const int Timeout = 1000;

        private readonly int timeoutForTimer;
        private readonly MediatorService mediator;
        private readonly LightweightObservableTwoWayProperty<int> timerStatus;
        private readonly ResetUserSettingsFlags flags;

        public IObservableOneWayProperty<int> TimerStatus => timerStatus;

        protected ResetSettingsBaseExecutingViewModel(IServiceProvider serviceProvider, int timeout, ResetUserSettingsFlags flags)
        {
            if (serviceProvider is null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            mediator = serviceProvider.GetService<MediatorService>();

            timeoutForTimer = timeout;
            this.flags = flags;
            // The same number is the request's time limit in seconds and the countdown's start
            // value.
            timerStatus = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(timeout);
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            using ITaskTimer timerTask = new TaskTimer(Timeout).Start(Timeout);
            // Started before the loop and not awaited, so the loop inspects its state instead of
            // blocking on it.
            var resetSettingsTask = mediator.ResetUserSettingsAsync(TimeSpan.FromSeconds(timeoutForTimer), flags, cancellationToken);

            // Each pass checks the task first and only then decrements and waits a tick. For
            // example, with 30 the counter shows 30, 29 and so on, and the loop ends after 30
            // ticks, returning Cancelled if no pass saw the reset finish.
            foreach (var task in timerTask.Take(timerStatus.Value))
            {
                if (resetSettingsTask.IsCompletedSuccessfully)
                {
                    // A completed reset whose reply reports false is shown as Cancelled.
                    return resetSettingsTask.Result.Result ? ModalResult.Success : ModalResult.Cancelled;
                }

                if (resetSettingsTask.IsFaulted)
                {
                    return ModalResult.Failure;//Unexpected result
                }

                if (resetSettingsTask.IsCanceled || timerStatus.Value == 0)
                {
                    return ModalResult.Cancelled;
                }

                timerStatus.Value -= 1;
                await task;
            }

            return ModalResult.Cancelled;
        }
    }
}
