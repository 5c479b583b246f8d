/*
 * Shows the progress of an STM32X flashing run on the page's progress bar and on the Windows
 * taskbar button, along with an elapsed-time counter. The constructor subscribes to the view
 * model's observables and commands, and ties each subscription to the page's long-life
 * registration. Taskbar changes go through the main window's UI dispatcher. The stage, failure and
 * cancel streams each set part of the progress state, and a combined stream forces a full bar once
 * the run ends cleanly.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.I18N;
using ModernWpf.Controls;
using ModernWpf;
using Microsoft.Extensions.DependencyInjection;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui.Wpf;
using System.Windows.Shell;
using System.Reactive.Concurrency;
using System.Reactive;
using DORNEVAN.Common.Platform.Win32;
using Microsoft.Win32.SafeHandles;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    public partial class FlashStmXView : ReactivePageView<FlashStmXViewModel>
    {
        /// <summary>
        /// Main window, used for taskbar progress through its dispatcher and for returning to
        /// device detection.
        /// </summary>
        private readonly IMainWindow mainWindow;
        private readonly ObservableTimer countdownTimer;

        public FlashStmXView(IServiceProvider serviceProvider, FlashStmXViewModel viewModel) : base(viewModel)
        {
            mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            var notificationManager = serviceProvider.GetRequiredService<INotificationManager>();

            countdownTimer = new ObservableTimer(TimeSpan.FromSeconds(1), TaskEx.MainThreadScheduler);

            // InitializeComponent creates the named elements Timer and UpdateProgressBar, so it
            // must run before the subscriptions below that use them.
            InitializeComponent();

            // Each timer value is read as seconds and shown as minutes and seconds, e.g. 75
            // becomes 01:15; mm holds only the 0 to 59 minute part, so hours are not shown.
            countdownTimer.Subscribe(v => { Timer.Text = TimeSpan.FromSeconds(v).ToString("mm\\:ss"); })
                          .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.FlashingInProgress.Subscribe(v =>
            {
                if (v)
                {
                    countdownTimer.Start();
                }
                else
                {
                    countdownTimer.Stop();
                    countdownTimer.Reset();
                }
            })
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.OkCommand.Subscribe(v =>
            {
                // The flags are read once, when OK is pressed, and failure takes precedence: a
                // failed run gives an Error notification even if it was also cancelled, a
                // cancelled one gives Information, and any other gives Success.
                var culture = CultureService.GetCurrentCulture();
                var failure = viewModel.IsFailed.Value;
                var cancel = viewModel.IsCancelled.Value;

                // Taskbar progress is cleared before switching to device detection so that it does
                // not stay on the taskbar after the page is left.
                mainWindow.ProcessOnUiDispatcher(e => { e.ProgressState = TaskbarItemProgressState.None; });
                mainWindow.SwitchToDeviceDetection();

                notificationManager!.ShowInNotificationArea(new NotificationContent
                {
                    Title = culture.I18n(() => AppBase.DeviceWorkbench.FlashFirmwareFlashingLabelTitle),
                    Message = failure ? culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingFailureNotificationTitle)
                                      : cancel ? culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingCancelledNotificationTitle)
                                               : culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingDoneNotificationTitle),
                    Type = failure ? NotificationType.Error : cancel ? NotificationType.Information : NotificationType.Success
                });
            })
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.RetryCommand.Subscribe(v =>
            {
                // Retry sets both the page bar and the taskbar back to zero with no progress
                // state, ready for a new run.
                UpdateProgressBar.Value = 0;
                mainWindow.ProcessOnUiDispatcher(e =>
                {
                    e.ProgressValue = 0;
                    e.ProgressState = TaskbarItemProgressState.None;
                });
            })
                .DisposeWithin(RegisterLongLifeSubscription);

            // The taskbar is set to Error only when the value is true, as the page bar follows the
            // value.
            ViewModel.IsFailed.Subscribe(v => mainWindow.ProcessOnUiDispatcher(e =>
            {
                if (v)
                    e.ProgressState = TaskbarItemProgressState.Error;
                UpdateProgressBar.ShowError = v;
            }))
                .DisposeWithin(RegisterLongLifeSubscription);

            // The taskbar is set to Paused only when the value is true, as the page bar follows the
            // value.
            ViewModel.IsCancelled.Subscribe(v => mainWindow.ProcessOnUiDispatcher(e =>
            {
                if (v)
                    e.ProgressState = TaskbarItemProgressState.Paused;
                UpdateProgressBar.ShowPaused = v;
            }))
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.CurrentProgress.Subscribe(v => mainWindow.ProcessOnUiDispatcher(e =>
            {
                UpdateProgressBar.Value = v;
                // The page bar takes the value as it is, while WPF reads the taskbar's
                // ProgressValue in the 0 to 1 range, hence the division by 100.
                e.ProgressValue = v / 100;
            }))
                              .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.CurrentStage.Subscribe(v =>
{
    // Only the Write stage has measurable progress; every other stage shows an indeterminate bar
    // on the page and on the taskbar.
    var isIndeterminate = v != FlashStmXStage.Write;
    mainWindow.ProcessOnUiDispatcher(e =>
{
    e.ProgressState =
                        isIndeterminate ? TaskbarItemProgressState.Indeterminate
                                        : TaskbarItemProgressState.Normal;
    UpdateProgressBar.IsIndeterminate = isIndeterminate;
});
})
                            .DisposeWithin(RegisterLongLifeSubscription);

            // CombineLatest emits once all four streams have a value, and again on each change.
            // The result is true only at BootModeReset with flashing stopped and neither failure
            // nor cancel. The bar is then forced full (taskbar 1, page 100), though that stage
            // would otherwise show it as indeterminate.
            ViewModel.IsFailed.CombineLatest(ViewModel.IsCancelled, ViewModel.CurrentStage, ViewModel.FlashingInProgress, (failure, cancel, stage, inProgress)
                 => stage == FlashStmXStage.BootModeReset && !failure && !cancel && !inProgress)
                     .Subscribe(isDone =>
                {
                    // A false result changes nothing and leaves the state that the other
                    // subscriptions set.
                    if(isDone)
                    {
                        mainWindow.ProcessOnUiDispatcher(e =>
                        {
                            e.ProgressState = TaskbarItemProgressState.Normal;
                            e.ProgressValue = 1;
                            UpdateProgressBar.IsIndeterminate = false;
                            UpdateProgressBar.Value = 100;
                        });
                    }
                })
                     .DisposeWithin(RegisterLongLifeSubscription);
        }

        protected override void OnViewDisappeared()
        {
            // Clears taskbar progress when the page goes away, whatever state the run left it in.
            mainWindow.ProcessOnUiDispatcher(e => e.ProgressState = TaskbarItemProgressState.None);
        }
    }
}
