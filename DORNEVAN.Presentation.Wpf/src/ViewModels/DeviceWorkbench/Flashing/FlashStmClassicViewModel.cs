/*
 * Drives one flash of classic firmware to a device through the mediator and shows its progress.
 * When the view appears, the log is cleared and a background run starts: it marks all five stages
 * as waiting, then awaits the mediator's flash call, and its registration is kept in
 * calculationDisposables. Mediator notifications feed the run's state back in. Stage statuses go
 * to the stage controller, whose stream drives the current-stage and per-stage properties; packet
 * counts set the percentage; messages are appended to the log. Commands combine the in-progress,
 * cancellation and stage streams to decide when OK, cancel and save-log are enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using HexLib.Binary;
using IglaLib;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;

public class FlashStmClassicViewModel : ObservableViewModel
{
    private readonly MediatorService mediator;
    private readonly WorkingDataSet workingDataSet;
    private readonly ClassicFirmwareModel classicFirmwareFileModel;
    private readonly BooleanNotifier flashingInProgress;
    private readonly BooleanNotifier cancellationInProgress;
    private readonly BooleanNotifier saveLogInProgress;
    /// <summary>
    /// Holds only the registration of the current run, separate from the view model's own
    /// subscriptions, so the OK and cancel handlers can clear it without tearing down bindings.
    /// </summary>
    private readonly CompositeDisposable calculationDisposables;
    /// <summary>
    /// Receives (stage, status) pairs from both the runner and mediator notifications; its stream
    /// is read as Item1 for the stage and Item2 for the status, and it also exposes Faulted and
    /// Cancelled streams.
    /// </summary>
    private readonly AsyncStageController<FlashClassicStage> stageController;

    public FlashStmClassicViewModel(IServiceProvider serviceProvider, ClassicFirmwareModel classicFirmwareFileModel)
    {
        // The service provider is checked before any service is resolved from it; the firmware
        // model is checked inside its own assignment below.
        if (serviceProvider == null)
        {
            throw new ArgumentNullException(nameof(serviceProvider));
        }
            
        mediator = serviceProvider.GetRequiredService<MediatorService>();
        workingDataSet = serviceProvider.GetRequiredService<WorkingDataSet>();
        this.classicFirmwareFileModel = classicFirmwareFileModel ?? throw new ArgumentNullException(nameof(classicFirmwareFileModel));

        // The three flags start off and publish on the main-thread scheduler; DisposeWithin ties
        // their lifetime to the view model's subscriptions.
        flashingInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler, false).DisposeWithin(RegisterSubscription);
        cancellationInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler, false).DisposeWithin(RegisterSubscription);
        saveLogInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler, false).DisposeWithin(RegisterSubscription);

        calculationDisposables = new CompositeDisposable();
        stageController = new AsyncStageController<FlashClassicStage>(TaskEx.MainThreadScheduler);
            
        Log = new ObservableCollection<string>();
        CurrentProgress = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(0.0).DisposeWithin(RegisterSubscription); 
        FlashingInProgress = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(flashingInProgress, false).DisposeWithin(RegisterSubscription);
            
        // Starts at JumpToBootloader, then follows the stage of every pair pushed into the
        // controller, whatever its status.
        CurrentStage = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStageChangeFor(), FlashClassicStage.JumpToBootloader).DisposeWithin(RegisterSubscription);

        // Each per-stage property filters the controller stream to its own stage, so a status
        // pushed for EraseFlash leaves the other four unchanged; all of them start as Waiting.
        StageJumpToBootloader = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashClassicStage.JumpToBootloader),
            StageStatus.Waiting).DisposeWithin(RegisterSubscription);
            
        StageEraseFlash = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashClassicStage.EraseFlash),
            StageStatus.Waiting).DisposeWithin(RegisterSubscription);
            
        StageWriteData = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashClassicStage.WriteData),
            StageStatus.Waiting).DisposeWithin(RegisterSubscription);
            
        StageWriteCrc = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashClassicStage.WriteCrc),
            StageStatus.Waiting).DisposeWithin(RegisterSubscription);
            
        StageReboot = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(ObserveStatusChangeFor(FlashClassicStage.Reboot),
            StageStatus.Waiting).DisposeWithin(RegisterSubscription);
            
        IsInCancellation = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(cancellationInProgress, false).DisposeWithin(RegisterSubscription); 
        IsFailed = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(stageController.Faulted, false).DisposeWithin(RegisterSubscription); 
        IsCancelled = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(stageController.Cancelled, false).DisposeWithin(RegisterSubscription);
            
        // True when the run is either failed or cancelled.
        CanRestart = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
            IsFailed.CombineLatest(IsCancelled, Functors.BinaryOrOperator), false).DisposeWithin(RegisterSubscription);
            
        CanRunAnything = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
            workingDataSet.CanRunAnyAction.CombineLatest(FlashingInProgress, Functors.BinaryAndInverseOperator), false).DisposeWithin(RegisterSubscription);

        OkCommand = CommandFactory.FromTask(
            workingDataSet.CanRunAnyAction.CombineLatest(FlashingInProgress, Functors.BinaryAndInverseOperator),
            OkCommandFuncAsync).DisposeWithin(RegisterSubscription);
            
        // The cancel button's state is recomputed from the latest cancellation flag and stage on
        // every change of either.
        CancelCommand = CommandFactory.FromAction(cancellationInProgress.CombineLatest(CurrentStage, CanRunCancellationButton), CancelCommandFunc)
            .DisposeWithin(RegisterSubscription);
            
        RetryCommand = CommandFactory.FromAction(StartFlashing).DisposeWithin(RegisterSubscription);
            
        SaveLogCommand = CommandFactory.FromAction(saveLogInProgress.SelectInverted(), SaveLogCommandFunc).DisposeWithin(RegisterSubscription);
            
        // The handler ignores the value, so every emission of the inverted flag resets the
        // cancellation flag; a finished run therefore leaves cancel free for the next one.
        flashingInProgress.SelectInverted().Subscribe(_ => cancellationInProgress.TurnOff()).DisposeWithin(RegisterSubscription);

        // The handlers are static and receive the view model as self, so they capture nothing;
        // each stage report is forwarded to the controller and reaches the stage properties
        // through it.
        mediator.ObserveNotifications<FlashStmClassicViewModel, FlashDeviceStageStatusNotification<FlashClassicStage>>(
            this, static (self, e) => self.stageController.PushStageStatus(e.Stage, e.Status)).DisposeWithin(RegisterSubscription);
            
        // For example, packet 25 of 200 gives 25 / 200 * 100 = 12.5; with zero overall packets the
        // double division yields Infinity or NaN instead of throwing.
        mediator.ObserveNotifications<FlashStmClassicViewModel, FlashDeviceProgressStatusNotification>(
            this, static (self, e) => self.CurrentProgress.Value = (double)e.CurrentPacket / (double)e.OverallPackets * 100.0)
            .DisposeWithin(RegisterSubscription);
            
        // Messages are scheduled onto the main-thread scheduler before being added, like the clear
        // in ResetViewModel, so the bound collection is changed from one thread.
        mediator.ObserveNotifications<FlashStmClassicViewModel, FlashDeviceMessageStatusNotification>(
            this, static (self, e) => Scheduler.Schedule(TaskEx.MainThreadScheduler, () => self.Log.Add(e.Message))).DisposeWithin(RegisterSubscription);

        // Registering the controller disposes it together with the view model.
        RegisterSubscription(stageController);
    }
        
    public ObservableCollection<string> Log { get; }
        
    public IAsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> OkCommand { get; }
    public IAsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> CancelCommand { get; }
    public IAsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> RetryCommand { get; }
    public IAsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> SaveLogCommand { get; }
        
    public IObservableTwoWayProperty<double> CurrentProgress { get; }
    public IObservableOneWayProperty<bool> FlashingInProgress { get; }
        
    public IObservableOneWayProperty<bool> CanRestart { get; }
    public IObservableOneWayProperty<bool> CanRunAnything { get; }
    public IObservableOneWayProperty<bool> IsInCancellation { get; }
    public IObservableOneWayProperty<bool> IsFailed { get; }
    public IObservableOneWayProperty<bool> IsCancelled { get; }
        
    public IObservableOneWayProperty<FlashClassicStage> CurrentStage { get; }
    public IObservableOneWayProperty<StageStatus> StageJumpToBootloader { get; }
    public IObservableOneWayProperty<StageStatus> StageEraseFlash { get; }
    public IObservableOneWayProperty<StageStatus> StageWriteData { get; }
    public IObservableOneWayProperty<StageStatus> StageWriteCrc { get; }
    public IObservableOneWayProperty<StageStatus> StageReboot { get; }
        
    protected override void OnViewAppeared(ICollection<IDisposable> disposables)
    {
        // A new run starts each time the view appears; the disposables passed in are not used.
        StartFlashing();
    }
        
    private async Task OkCommandFuncAsync(CancellationToken ct)
    {
        // The run's registration is disposed first, then the device is detached using the
        // command's token.
        calculationDisposables.Clear();
        await mediator.DetachFromCurrentDeviceAsync(ct);
    }
        
    private void CancelCommandFunc()
    {
        // The flag goes on before the run is disposed, so CanRunCancellationButton already returns
        // false and the button cannot be pressed twice.
        cancellationInProgress.TurnOn();
        calculationDisposables.Clear();
    }
        
    private void SaveLogCommandFunc()
    {
        // Writes the lines shown so far to a file the user picks; a running flash goes on.
        var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".txt", Filter = "Log (*.txt)|*.txt" };
        if (dialog.ShowDialog() == true)
            System.IO.File.WriteAllLines(dialog.FileName, Log);
    }
        
    private void StartFlashing()
    {       
        // Clearing is posted rather than run inline, so it happens later on the main context.
        ResetViewModel();
        
        static async Task Runner(FlashStmClassicViewModel self, CancellationToken ct)
        {
            // All five stages are pushed back to Waiting so that a retry after a failure shows
            // fresh statuses. Because Reboot is pushed last, CurrentStage reads Reboot, and cancel
            // stays disabled until the mediator reports a stage.
            self.flashingInProgress.TurnOn();
            self.cancellationInProgress.TurnOff();
            
            self.stageController.PushStageStatus(FlashClassicStage.JumpToBootloader, StageStatus.Waiting);
            self.stageController.PushStageStatus(FlashClassicStage.EraseFlash, StageStatus.Waiting);
            self.stageController.PushStageStatus(FlashClassicStage.WriteData, StageStatus.Waiting);
            self.stageController.PushStageStatus(FlashClassicStage.WriteCrc, StageStatus.Waiting);
            self.stageController.PushStageStatus(FlashClassicStage.Reboot, StageStatus.Waiting);

            // Firmware info and binaries are read from the model when the run starts, not when the
            // view model is built.
            STMFirmwareInfo firmwareInfo = self.classicFirmwareFileModel.FirmwareInfo;
            IntelHexBinaries firmwareBinaries = self.classicFirmwareFileModel.FirmwareBinaries;
                
            try
            {
                await self.mediator.FlashDeviceClassicAsync(firmwareInfo, firmwareBinaries, ct);
            }
            finally
            {
                // Turns the in-progress flag off once the device call ends, whether it completes,
                // fails or is cancelled.
                self.flashingInProgress.TurnOff();
            }
        }
            
        // The run is added to calculationDisposables, so Clear in the OK and cancel handlers
        // disposes the running task's registration; this is the only path by which a run
        // is stopped from this screen.
        TaskEx.RunThreadTaskScheduled(this, Runner).DisposeWith(calculationDisposables);
    }
        
    private void ResetViewModel()
    {
        // Post queues Log.Clear on the main synchronization context and returns at once.
        TaskEx.MainThreadContext.Post(Log.Clear);
    }
        
    private IObservable<FlashClassicStage> ObserveStageChangeFor()
    {
        // Emits the stage of every pushed pair, including repeated pushes of the same stage.
        return stageController.Select(static e => e.Item1);
    }
        
    private IObservable<StageStatus> ObserveStatusChangeFor(FlashClassicStage stage)
    {
        // The lambda captures the stage argument, so each call builds a stream filtered to one
        // stage.
        return stageController.Where(e => e.Item1 == stage).Select(static e => e.Item2);
    }
        
    /// <summary>
    /// Worked cases: (false, WriteData) gives true; (false, WriteCrc) or (false, Reboot) gives
    /// false; (true, any stage) gives false.
    /// </summary>
    private static bool CanRunCancellationButton(bool isInCancelling, FlashClassicStage stage)
    {
        if (isInCancelling)
            return false;

        bool isWrittingCrc = stage == FlashClassicStage.WriteCrc;
        bool isReBooting = stage == FlashClassicStage.Reboot;
            
        return !isWrittingCrc && !isReBooting;
    }
}
