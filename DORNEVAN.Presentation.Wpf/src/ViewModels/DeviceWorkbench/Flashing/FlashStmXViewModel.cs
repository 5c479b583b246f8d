/*
 * Runs a firmware flash through the mediator and exposes its progress, stage statuses, log lines
 * and commands to a WPF view. When the view appears, StartFlashing starts a background task that
 * sends the firmware model's header, metadata and binaries to FlashDeviceStmXAsync. Mediator
 * notifications then feed stage statuses into stageController, packet counts into CurrentProgress
 * and messages into Log. The stage properties are filtered projections of stageController. The
 * Cancel and OK commands stop the task by clearing calculationDisposables, and Retry starts a new
 * one.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using IglaLib.StmX;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;

public class FlashStmXViewModel : ObservableViewModel
{
    private readonly MediatorService mediator;
    private readonly XBinFirmwareModel xBinFirmwareFileModel;
    
    private readonly BooleanNotifier flashingInProgress;
    private readonly BooleanNotifier cancellationInProgress;
    /// <summary>
    /// Holds the running flash task; clearing it disposes that task, which is how the Cancel and OK
    /// commands stop a flash.
    /// </summary>
    private readonly CompositeDisposable calculationDisposables;
    
    /// <summary>
    /// Receives (stage, status) pairs both from StartFlashing's reset and from mediator
    /// notifications; its Faulted and Cancelled streams drive IsFailed and IsCancelled.
    /// </summary>
    private readonly AsyncStageController<FlashStmXStage> stageController;

    public FlashStmXViewModel(IServiceProvider serviceProvider,
        XBinFirmwareModel xBinFirmwareFileModel)
    {
        if (serviceProvider is null) throw new ArgumentNullException(nameof(serviceProvider));

        this.mediator = serviceProvider.GetRequiredService<MediatorService>();
        var workingDataSet = serviceProvider.GetRequiredService<WorkingDataSet>();
        this.xBinFirmwareFileModel = xBinFirmwareFileModel ?? throw new ArgumentNullException(nameof(xBinFirmwareFileModel));
        
        flashingInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);
        cancellationInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);
        calculationDisposables = new CompositeDisposable();
        stageController = new AsyncStageController<FlashStmXStage>(TaskEx.MainThreadScheduler);
        
        Log = new ObservableCollection<string>();
        
        // Properties
        CurrentProgress = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(0.0)
            .DisposeWithin(RegisterSubscription);
        FlashingInProgress = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(flashingInProgress)
            .DisposeWithin(RegisterSubscription);
        
        // Starts at InstallingFirmware and then follows the stage part of each pair
        // stageController emits, whatever that pair's status is.
        CurrentStage = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStageChangeFor(), FlashStmXStage.InstallingFirmware)
            .DisposeWithin(RegisterSubscription);
        StageInstallingFirmware = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashStmXStage.InstallingFirmware))
            .DisposeWithin(RegisterSubscription);
        StageWritingBootRecord = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashStmXStage.WritingBootRecord))
            .DisposeWithin(RegisterSubscription);
        StageReboot = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashStmXStage.Reboot))
            .DisposeWithin(RegisterSubscription);
        
        IsInCancellation = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(cancellationInProgress)
            .DisposeWithin(RegisterSubscription);
        IsFailed = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(stageController.Faulted)
            .DisposeWithin(RegisterSubscription);
        IsCancelled = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(stageController.Cancelled)
            .DisposeWithin(RegisterSubscription);
        // True when the flash has failed or been cancelled.
        CanRestart = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
                IsFailed.CombineLatest(IsCancelled, Functors.BinaryOrOperator))
            .DisposeWithin(RegisterSubscription);
        // Uses the same condition as OkCommand's can-execute, so the view can enable other
        // controls by the same rule.
        CanRunAnything = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
                workingDataSet.CanRunAnyAction.CombineLatest(FlashingInProgress, Functors.BinaryAndInverseOperator))
            .DisposeWithin(RegisterSubscription);
        
        // Commands
        OkCommand = CommandFactory.FromTask(
                workingDataSet.CanRunAnyAction.CombineLatest(FlashingInProgress, Functors.BinaryAndInverseOperator)
                , OkCommandFuncAsync)
            .DisposeWithin(RegisterSubscription);
        // Cancel is enabled only when no cancellation is pending and the current stage is neither
        // WritingBootRecord nor Reboot; see CanRunCancellationButton.
        CancelCommand = CommandFactory.FromAction(
                cancellationInProgress.CombineLatest(
                    CurrentStage, (isInCancelling, stage) => CanRunCancellationButton(isInCancelling, stage))
                , CancelCommandFunc)
            .DisposeWithin(RegisterSubscription);
        // Has no can-execute stream here; each run calls StartFlashing again, which adds a new
        // task to calculationDisposables.
        RetryCommand = CommandFactory.FromAction(StartFlashing)
            .DisposeWithin(RegisterSubscription);
        SaveLogCommand = CommandFactory.FromAction(SaveLogCommandFunc)
            .DisposeWithin(RegisterSubscription);
        
        // The handler ignores the emitted value, so every value of the inverted flag clears the
        // cancellation flag. This is how IsInCancellation ends after a cancelled task reaches its
        // finally block.
        flashingInProgress.SelectInverted().Subscribe(_ =>
        {
            cancellationInProgress.TurnOff();
        }).DisposeWithin(RegisterSubscription);

        // Receiving
        mediator
            .ObserveNotifications<FlashStmXViewModel, FlashDeviceStageStatusNotification<FlashStmXStage>>(
                this,
                (self, e) => { self.stageController.PushStageStatus(e.Stage, e.Status); })
            .DisposeWithin(RegisterSubscription);
        // The cast is applied to CurrentPacket before dividing, so the division is done in double.
        // For example, 25 of 200 packets gives 12.5; an OverallPackets of 0 gives Infinity or NaN
        // rather than an exception.
        mediator
            .ObserveNotifications<FlashStmXViewModel, FlashDeviceProgressStatusNotification>(
                this,
                (self, e) => { self.CurrentProgress.Value = (double) e.CurrentPacket / e.OverallPackets * 100; })
            .DisposeWithin(RegisterSubscription);
        mediator
            .ObserveNotifications<FlashStmXViewModel, FlashDeviceMessageStatusNotification>(
                this,
                (self, e) =>
                {
                    // The collection is bound to the view, so each add is scheduled on the
                    // main-thread scheduler, the same context ResetViewModel clears it on.
                    Scheduler.Schedule(TaskEx.MainThreadScheduler, () => self.Log.Add(e.Message));
                })
            .DisposeWithin(RegisterSubscription);
        // Ties stageController's lifetime to the view model's other subscriptions.
        RegisterSubscription(stageController);
    }

    #region Properties
    
    public ObservableCollection<string> Log { get; }
    
    #endregion

    #region Commands

    public IAsyncRelayCommand<Unit, Unit> OkCommand { get; }
    public IAsyncRelayCommand<Unit, Unit> CancelCommand { get; }
    public IAsyncRelayCommand<Unit, Unit> RetryCommand { get; }
    public IAsyncRelayCommand<Unit, Unit> SaveLogCommand { get; }

    #endregion

    #region Properties

    public IObservableTwoWayProperty<double> CurrentProgress { get; }
    public IObservableOneWayProperty<bool> FlashingInProgress { get; }
    public IObservableOneWayProperty<bool> CanRestart { get; }
    public IObservableOneWayProperty<bool> CanRunAnything { get; }
    public IObservableOneWayProperty<bool> IsInCancellation { get; }
    public IObservableOneWayProperty<bool> IsFailed { get; }
    public IObservableOneWayProperty<bool> IsCancelled { get; }

    public IObservableOneWayProperty<FlashStmXStage> CurrentStage { get; }
    
    public IObservableOneWayProperty<StageStatus> StageInstallingFirmware { get; }
    public IObservableOneWayProperty<StageStatus> StageWritingBootRecord { get; }
    public IObservableOneWayProperty<StageStatus> StageReboot { get; }

    #endregion
    
    /// <summary>
    /// Flashing starts each time the view appears. The task is kept in calculationDisposables, not
    /// in the passed collection.
    /// </summary>
    protected override void OnViewAppeared(ICollection<IDisposable> disposables)
    {
        StartFlashing();
    }
    
    #region Commands methods

    /// <summary>
    /// Clears calculationDisposables first so any flash task still running is disposed before the
    /// device is detached.
    /// </summary>
    private async Task OkCommandFuncAsync(CancellationToken ct)
    {
        calculationDisposables.Clear();

        await mediator.DetachFromCurrentDeviceAsync(ct);
    }
    
    /// <summary>
    /// Turns the flag on before disposing the task, so the Cancel button is disabled at once. The
    /// flag goes off again when flashingInProgress turns off.
    /// </summary>
    private void CancelCommandFunc()
    {
        cancellationInProgress.TurnOn();
        
        calculationDisposables.Clear();
    }
    
    private void SaveLogCommandFunc()
    {
        // Writes the lines shown so far to a file the user picks; a running flash goes on.
        var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".txt", Filter = "Log (*.txt)|*.txt" };
        // ShowDialog returns a nullable bool; only an explicit true writes the file.
        if (dialog.ShowDialog() == true)
            System.IO.File.WriteAllLines(dialog.FileName, Log);
    }

    #endregion

    #region Methods

    private void StartFlashing()
    {
        ResetViewModel();
        // The flashing task is owned by calculationDisposables, so the cancel and finish
        // actions end it by clearing that collection. Each start or retry adds a new task to the
        // same collection.
        TaskEx.RunThreadTaskScheduled(
                this,
                async (self, ct) =>
                {
                    // Both flags are set inside the task, so a retry also clears any cancellation
                    // left over from a previous run.
                    self.flashingInProgress.TurnOn();
                    self.cancellationInProgress.TurnOff();

                    // Resets all three stages so a retry shows fresh statuses instead of the
                    // previous run's results.
                    self.stageController.PushStageStatus(FlashStmXStage.InstallingFirmware, StageStatus.NotStarted);
                    self.stageController.PushStageStatus(FlashStmXStage.WritingBootRecord, StageStatus.NotStarted);
                    self.stageController.PushStageStatus(FlashStmXStage.Reboot, StageStatus.NotStarted);

                    // The same model data is read on every run, so Retry flashes the identical
                    // image.
                    byte[] binaries = self.xBinFirmwareFileModel.Binaries;
                    HeaderSection header = self.xBinFirmwareFileModel.Header;
                    MetadataSection metadata = self.xBinFirmwareFileModel.Metadata;

                    try
                    {
                        await self.mediator.FlashDeviceStmXAsync(header, metadata, binaries, ct);
                    }
                    finally
                    {
                        // The flag was turned on at the start of this task, so it is turned back
                        // off here. This runs whether FlashDeviceStmXAsync returns, throws or is
                        // cancelled.
                        self.flashingInProgress.TurnOff();
                    }
                })
            .DisposeWith(calculationDisposables);
    }

    private void ResetViewModel()
    {
        // Posted to the main thread context because Log is bound to the view.
        TaskEx.MainThreadContext.Post(Log.Clear);
    }

    /// <summary>
    /// Emits the stage of every pair pushed into stageController.
    /// </summary>
    private IObservable<FlashStmXStage> ObserveStageChangeFor()
    {
        return stageController.Select(e => e.Item1);
    }
    /// <summary>
    /// Passes only the pairs for one stage and emits their statuses; each per-stage property in the
    /// constructor uses its own filtered stream.
    /// </summary>
    private IObservable<StageStatus> ObserveStatusChangeFor(FlashStmXStage stage)
    {
        return stageController.Where(e => e.Item1 == stage)
            .Select(e => e.Item2);
    }
    
    /// <summary>
    /// For example, with no pending cancellation, InstallingFirmware gives true, while
    /// WritingBootRecord or Reboot gives false; any pending cancellation gives false for every
    /// stage.
    /// </summary>
    private static bool CanRunCancellationButton(bool isInCancelling, FlashStmXStage stage)
    {
        if (isInCancelling) return false;
        bool isInBootRecordWriting = stage == FlashStmXStage.WritingBootRecord;
        bool isInReboot = stage == FlashStmXStage.Reboot;
        return !(isInBootRecordWriting || isInReboot);
    }
    
    #endregion
}
