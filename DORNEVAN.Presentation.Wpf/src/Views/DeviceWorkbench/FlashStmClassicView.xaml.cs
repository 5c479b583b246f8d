/*
 * Mirrors the state of a flashing view model onto the view's progress bar and the main window's
 * taskbar progress indicator, and shows a timer readout while flashing runs. The constructor wires
 * all subscriptions once, each registered through RegisterLongLifeSubscription. The stage,
 * progress, failure and cancellation streams each update the bar and the taskbar on the UI
 * dispatcher. A combined stream forces a full, determinate bar once the Done stage is reached with
 * no failure or cancellation and flashing stopped. The OK command clears the taskbar, switches to
 * device detection and posts a notification that reports the outcome.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Shell;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ModernWpf.Controls;
using static DORNEVAN.I18N.I18nExtensions;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    public partial class FlashStmClassicView
    {
        /// <summary>
        /// The view model goes to the base constructor. The subscriptions below read it back
        /// through base.ViewModel, while the OK and Retry handlers and the notification read the
        /// parameter directly.
        /// </summary>
        public FlashStmClassicView(IServiceProvider serviceProvider, FlashStmClassicViewModel viewModel) : base(viewModel)
        {
            mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            var notificationManager = serviceProvider.GetRequiredService<INotificationManager>();

            // The timer ticks once per second on TaskEx.MainThreadScheduler. Its handler below
            // sets Timer.Text directly, while every other handler goes through
            // ProcessOnUiDispatcher.
            countdownTimer = new(TimeSpan.FromSeconds(1), TaskEx.MainThreadScheduler);

            // InitializeComponent must run before any subscription, because the handlers write to
            // the named elements Timer and UpdateProgressBar. A source that emits on subscribe
            // would otherwise reach them before they exist.
            InitializeComponent();


            // The timer itself is registered along with the subscriptions, so it is disposed
            // together with them.
            countdownTimer.DisposeWithin(base.RegisterLongLifeSubscription);
            
            // Each value is read as a count of seconds and shown as minutes and seconds. For
            // example, 75 becomes "01:15". The colon must be escaped in a custom TimeSpan format.
            // There is no hours field, so 3600 shows "00:00".
            countdownTimer.Subscribe(v => Timer.Text = TimeSpan.FromSeconds(v).ToString(@"mm\:ss"))
                          .DisposeWithin(base.RegisterLongLifeSubscription);

            base.ViewModel
                .FlashingInProgress
                .Subscribe(inProgress =>
                {
                    // On true the timer starts. On false it is stopped and then reset, so a later
                    // run starts the timer from its reset state instead of continuing from where
                    // it stopped.
                    if (inProgress)
                    {
                        countdownTimer.Start();
                    }
                    else
                    {
                        countdownTimer.Stop();
                        countdownTimer.Reset();
                    }
                })
                .DisposeWithin(base.RegisterLongLifeSubscription);

            base.ViewModel.OkCommand.Subscribe(v =>
                                     {
                                         // The culture and both flags are read when OK is pressed,
                                         // so the notification reflects the state at that moment.
                                         var culture = CultureService.GetCurrentCulture();
                                         var failure = viewModel.IsFailed.Value;
                                         var cancel = viewModel.IsCancelled.Value;

                                         // The taskbar indicator is cleared before the window
                                         // switches away from this view.
                                         mainWindow.ProcessOnUiDispatcher(e => e.ProgressState = TaskbarItemProgressState.None);
                                         mainWindow.SwitchToDeviceDetection(null);
                                         // Message and Type use the same priority: failure wins
                                         // over cancellation. If both flags are true, the failure
                                         // message is shown with Error. If only cancel is true,
                                         // the result is Information. If neither is true, the
                                         // result is Success.
                                         notificationManager.ShowInNotificationArea(new NotificationContent
                                                                                    {
                                                                                        Title = culture.I18n(() => AppBase.DeviceWorkbench.FlashFirmwareFlashingLabelTitle),
                                                                                        Message =
                                                                                            failure
                                                                                                ? culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingFailureNotificationTitle)
                                                                                                : cancel
                                                                                                    ? culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingCancelledNotificationTitle)
                                                                                                    : culture.I18n(() => AppBase.DeviceWorkbench.FlashFlashingDoneNotificationTitle),
                                                                                        Type = failure
                                                                                                   ? NotificationType.Error
                                                                                                   : cancel
                                                                                                       ? NotificationType.Information
                                                                                                       : NotificationType.Success
                                                                                    });
                                     })
                 .DisposeWithin(base.RegisterLongLifeSubscription);

            viewModel.RetryCommand.Subscribe(v =>
                                             {
                                                 // Retry sets the bar and the taskbar value back to
                                                 // zero and the taskbar state to None. The bar's
                                                 // error and paused looks are left to the IsFailed
                                                 // and IsCancelled subscriptions.
                                                 mainWindow.ProcessOnUiDispatcher(e =>
                                                                                  {
                                                                                      UpdateProgressBar.Value = 0;
                                                                                      e.ProgressValue         = 0;
                                                                                      e.ProgressState         = TaskbarItemProgressState.None;
                                                                                  });
                                             })
                     .DisposeWithin(base.RegisterLongLifeSubscription);

            base.ViewModel.IsFailed
                .Subscribe(v =>
                {
                    mainWindow.ProcessOnUiDispatcher(e =>
                                                     {
                                                         UpdateProgressBar.ShowError = v;
                                                         // The taskbar switches to Error only when IsFailed
                                                         // emits true, as the bar's error look follows the
                                                         // value; a later stage or progress update is what
                                                         // moves the taskbar away from Error.
                                                         if (v)
                                                             e.ProgressState         = TaskbarItemProgressState.Error;
                                                     });
                })
                .DisposeWithin(base.RegisterLongLifeSubscription);

            base.ViewModel.IsCancelled
                .Subscribe(v =>
                {
                    mainWindow.ProcessOnUiDispatcher(e =>
                                                     {
                                                         UpdateProgressBar.ShowPaused = v;
                                                         // As with IsFailed, the taskbar switches to Paused
                                                         // only when IsCancelled emits true, as the bar's
                                                         // paused look follows the value.
                                                         if (v)
                                                             e.ProgressState          = TaskbarItemProgressState.Paused;
                                                     });
                })
                .DisposeWithin(base.RegisterLongLifeSubscription);

            // The bar takes progress on a 0 to 100 scale, and the taskbar takes a 0 to 1 fraction.
            // For example, 45 sets the bar to 45 and the taskbar to 0.45.
            base.ViewModel.CurrentProgress
                .Subscribe(v =>
                {
                    mainWindow.ProcessOnUiDispatcher(e =>
                                                     {
                                                         UpdateProgressBar.Value = v;
                                                         e.ProgressValue         = v * 0.01;
                                                     });
                })
                .DisposeWithin(base.RegisterLongLifeSubscription);

            base.ViewModel.CurrentStage
                .Subscribe(v =>
                {
                    // Every stage other than FlashingProcess shows an indeterminate bar and
                    // taskbar, so only the flashing stage shows a measured percentage.
                    var inIndeterminate = v != FlashClassicStage.FlashingProcess;

                    mainWindow.ProcessOnUiDispatcher(e =>
                                                     {
                                                         UpdateProgressBar.IsIndeterminate = inIndeterminate;
                                                         e.ProgressState                   = inIndeterminate ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.Normal;
                                                     })
                        ;
                })
                .DisposeWithin(base.RegisterLongLifeSubscription);


            // CombineLatest emits only after all four sources have produced a value. After that it
            // emits again whenever any one of them changes. The result is true only for the Done
            // stage with neither flag set and flashing not in progress. For example, Done with
            // false, false, false gives true.
            Observable.CombineLatest
                      (
                          base.ViewModel.IsFailed,
                          base.ViewModel.IsCancelled,
                          base.ViewModel.CurrentStage,
                          base.ViewModel.FlashingInProgress,
                          (failure, cancel, stage, inProgress) =>
                          {
                              var isDone =  stage == FlashClassicStage.Done;
                              var isSuccess = !(failure || cancel);

                              return isDone && isSuccess && !inProgress;
                          }
                      )
                      .Subscribe(isDone =>
                                 {
                                     // False results do nothing, so the bar keeps whatever the
                                     // other subscriptions last set.
                                     if (isDone)
                                     {
                                         // The CurrentStage subscription makes the bar
                                         // indeterminate for Done, as it does for every stage but
                                         // FlashingProcess. This block makes it determinate and
                                         // full, so a successful run ends at 100 percent with the
                                         // taskbar at 1.0.
                                         mainWindow.ProcessOnUiDispatcher(e =>
                                                                          {
                                                                              e.ProgressState           = TaskbarItemProgressState.Normal;
                                                                              e.ProgressValue           = 1.0;
                                                                              UpdateProgressBar.IsIndeterminate = false;
                                                                              UpdateProgressBar.Value           = 100;
                                                                          })
                                             ;
                                     }
                                 })
                      .DisposeWithin(base.RegisterLongLifeSubscription);
        }


        /// <summary>
        /// Leaving the view clears the taskbar indicator through the dispatcher, like the
        /// constructor's handlers, so no stale progress stays on the taskbar.
        /// </summary>
        protected override void OnViewDisappeared()
        {
            mainWindow.ProcessOnUiDispatcher(e =>
                                             {
                                                 e.ProgressState = TaskbarItemProgressState.None;
                                                 e.ProgressState = TaskbarItemProgressState.None;
                                             });
        }


        #region Private & protected fields

        /// <summary>
        /// Kept as a field because OnViewDisappeared needs it after construction. The notification
        /// manager is used only inside the constructor, so it stays a local.
        /// </summary>
        private readonly IMainWindow      mainWindow;
        /// <summary>
        /// Created in the constructor and disposed through the long-life registrations. It is
        /// driven only by FlashingInProgress.
        /// </summary>
        private readonly ObservableTimer countdownTimer;

        #endregion
    }
}
