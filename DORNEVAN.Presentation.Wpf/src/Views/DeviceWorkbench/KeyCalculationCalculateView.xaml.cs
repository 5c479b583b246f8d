/*
 * Mirrors a key calculation run, as published by its view model, onto the page's progress bar and
 * the main window's taskbar indicator. The constructor subscribes once to the view model's
 * commands and observables, and every handler applies its changes through the main window's UI
 * dispatcher. Stage changes switch the bars between indeterminate and determinate mode, progress
 * moves them, and failure or cancellation restyles them. A combined stream fills the bars when the
 * run finishes cleanly, and leaving the view clears the taskbar indicator.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.KeyCalculation;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    /// <summary>
    /// Представление для запуска расчета кода допуска.
    /// </summary>
    public partial class KeyCalculationCalculateView : ReactivePageView<KeyCalculationCalculateViewModel>
    {
        private readonly IMainWindow mainWindow;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public KeyCalculationCalculateView(IServiceProvider serviceProvider, KeyCalculationCalculateViewModel viewModel)
            : base(viewModel)
        {
            mainWindow = serviceProvider.GetRequiredService<IMainWindow>();

            InitializeComponent();

            // Clears the taskbar indicator before returning to the workbench's Calculate
            // workspace, so no progress is left on the taskbar.
            ViewModel.OkCommand.Subscribe(v =>
            {
                mainWindow.ProcessOnUiDispatcher(e => e.ProgressState = TaskbarItemProgressState.None);
                mainWindow.SwitchToDeviceWorkbench(DeviceWorkbenchWorkspace.Calculate);
            })
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.RetryCommand.Subscribe(v =>
            {
                // A retry starts from zero: both bars are reset and the taskbar state is cleared
                // until stage and progress updates set it again.
                mainWindow.ProcessOnUiDispatcher(e =>
                {
                    UpdateProgressBar.Value = 0;
                    e.ProgressValue = 0;
                    e.ProgressState = TaskbarItemProgressState.None;
                });
            })
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.IsFailed.Subscribe(v => mainWindow.ProcessOnUiDispatcher(e =>
                {
                    // Setting false removes the error look from the page bar but leaves the
                    // taskbar state until a later stage or completion update replaces it.
                    UpdateProgressBar.ShowError = v;
                    // The taskbar goes to Error only when the flag is set. The
                    // window bar follows the flag.
                    if (v)
                        e.ProgressState = TaskbarItemProgressState.Error;
                }))
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.IsCancelled.Subscribe(v => mainWindow.ProcessOnUiDispatcher(e =>
                {
                    UpdateProgressBar.ShowPaused = v;
                    // The taskbar goes to Paused only when the flag is set. The
                    // window bar follows the flag.
                    if (v)
                        e.ProgressState = TaskbarItemProgressState.Paused;
                }))
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.CurrentProgress.Subscribe(
                    v =>
                        mainWindow.ProcessOnUiDispatcher(e =>
                        {
                            UpdateProgressBar.Value = v;
                            // The page bar uses a 0 to 100 scale while the taskbar expects 0 to 1,
                            // so a value of 45 becomes 0.45.
                            e.ProgressValue = v * 0.01;
                        }))
                .DisposeWithin(RegisterLongLifeSubscription);

            ViewModel.CurrentStage.Subscribe(
                    v =>
                    {
                        // Only BackUpload shows measurable progress; every other stage, Complete
                        // included, makes both bars indeterminate unless the completion stream
                        // below overrides them.
                        var inIndeterminate = v != CalculationStage.BackUpload;
                        mainWindow.ProcessOnUiDispatcher(e =>
                        {
                            e.ProgressState = inIndeterminate
                                ? TaskbarItemProgressState.Indeterminate
                                : TaskbarItemProgressState.Normal;
                            UpdateProgressBar.IsIndeterminate = inIndeterminate;
                        });
                    }
                )
                .DisposeWithin(RegisterLongLifeSubscription);

            // CombineLatest emits only once all four sources have produced a value, then on every
            // change. The run counts as done when the stage is Complete, with no failure, no
            // cancellation and nothing still processing. A false result changes nothing, so the
            // other handlers keep control of the bars.
            ViewModel.IsFailed
                .CombineLatest(ViewModel.IsCancelled, ViewModel.CurrentStage, ViewModel.ProcessingInProgress,
                    (failure, cancel, stage, inProgress) => stage == CalculationStage.Complete && !failure && !cancel && !inProgress)
                .ObserveOn(TaskEx.MainThreadScheduler)
                .Subscribe(isDone =>
                {
                    if (isDone)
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

        /// <inheritdoc />
        protected override void OnViewDisappeared()
        {
            // Clears the taskbar indicator when the page goes away, so progress from this run does
            // not stay visible over other views.
            mainWindow.ProcessOnUiDispatcher(
                e =>
                {
                    e.ProgressState = TaskbarItemProgressState.None;
                    e.ProgressState = TaskbarItemProgressState.None;
                });
        }
    }
}
