using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Bussiness;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using IglaLib;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.KeyCalculation;

/// <summary>
/// View model for <see cref="Views.DeviceWorkbench.KeyCalculation.KeyCalculationStatusView"/>.
/// </summary>
public class KeyCalculationStatusViewModel : ObservableViewModel {
    /// <summary>
    /// Represents an instance of the <see cref="MediatorService"/> class.
    /// </summary>
    private readonly MediatorService mediator;

    // Status notifiers

    /// <summary>
    /// Represents notifier for is learning process done status.
    /// </summary>
    private readonly BooleanNotifier isLearningProcessDone;

    /// <summary>
    /// Represents notifier for is calculation process done status.
    /// </summary>
    private readonly BooleanNotifier isCalculationProcessDone;

    // Reading notifiers

    /// <summary>
    /// Represents a busy notifier for checking if learning process done reading is in progress.
    /// </summary>
    private readonly BusyNotifier isLearningProcessDoneReading;

    /// <summary>
    /// Represents a busy notifier for checking if calculation is done reading is in progress.
    /// </summary>
    private readonly BusyNotifier isCalculationProcessDoneReading;

    /// <summary>
    /// Represents a boolean notifier for checking if we can run calculation.
    /// </summary>
    private readonly BooleanNotifier canRunCalculation;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyCalculationStatusViewModel"/> class.
    /// </summary>
    public KeyCalculationStatusViewModel(
        MediatorService mediator,
        WorkingDataSet workingDataSet
    ) {
        // Both dependencies are checked up front. The data set is only validated and is not
        // stored.
        this.mediator = mediator
                        ?? throw new ArgumentNullException(nameof(mediator));
        if (workingDataSet == null) throw new ArgumentNullException(nameof(workingDataSet));

        // Every notifier uses the main-thread scheduler, so bound properties change on the UI
        // thread.
        isLearningProcessDone = new BooleanNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);
        isCalculationProcessDone = new BooleanNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);
        // Starts as true, so running the calculation is allowed until the device id read proves
        // otherwise.
        canRunCalculation = new BooleanNotifier(TaskEx.MainThreadScheduler, true).DisposeWithin(RegisterSubscription);
        isLearningProcessDoneReading =
            new BusyNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);
        isCalculationProcessDoneReading =
            new BusyNotifier(TaskEx.MainThreadScheduler).DisposeWithin(RegisterSubscription);

        IsLearningProcessDoneStatus = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(isLearningProcessDone)
            .DisposeWithin(RegisterSubscription);
        IsLearningProcessDoneReading = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(isLearningProcessDoneReading)
            .DisposeWithin(RegisterSubscription);
        IsCalculationProcessDoneStatus = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(isCalculationProcessDone)
            .DisposeWithin(RegisterSubscription);
        IsCalculationProcessDoneReading = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(isCalculationProcessDoneReading)
            .DisposeWithin(RegisterSubscription);

        // Each refresh command is enabled only while its own read is not busy, which stops
        // overlapping reads of the same key.
        RefreshLearningProcessDoneStatus = CommandFactory
            .FromTask(isLearningProcessDoneReading.SelectInverted(), ReadAutostartInKeyAsync)
            .DisposeWithin(RegisterSubscription);
        RefreshCalculationProcessDoneStatus = CommandFactory
            .FromTask(isCalculationProcessDoneReading.SelectInverted(), ReadAutostartOutKeyAsync)
            .DisposeWithin(RegisterSubscription);

        CanRunCalculation = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(canRunCalculation)
            .DisposeWithin(RegisterSubscription);
        // Enabled only when a calculation may run and the output-key read is not in progress.
        CanInteractWithCalculationStatus = PropertyFactory
            .CreateLightweightOneWayPropertyNotifyOnMain(
                CanRunCalculation.CombineLatest(isCalculationProcessDoneReading, Functors.BinaryAndInverseOperator))
            .DisposeWithin(RegisterSubscription);
    }

    /// <summary>
    /// Initializes the status views.
    /// </summary>
    /// <param name="disposables">Disposables provided to view appear.</param>
    protected override void OnViewAppeared(ICollection<IDisposable> disposables) {
        // Reads the whole autostart data in one request each time the view appears. It is
        // registered as a short-life subscription so it ends with the view.
        TaskEx.RunScheduled(TaskEx.DefaultFactory, this, RunKeyCalculationStatusInitialize)
            .DisposeWithin(RegisterShortLifeSubscription);
    }

    /// <summary>
    /// Resets the view.
    /// </summary>
    protected override void OnViewDisappeared() {
        // Clears the shown statuses so a later appearance does not show stale device results
        // before the new read finishes.
        isLearningProcessDone.TurnOff();
        isCalculationProcessDone.TurnOff();

        isLearningProcessDoneReading.IsBusy = false;
        isCalculationProcessDoneReading.IsBusy = false;
    }

    /// <summary>
    /// Gets is learning process done status.
    /// </summary>
    public IObservableOneWayProperty<bool> IsLearningProcessDoneStatus { get; }

    /// <summary>
    /// Gets is learning process done reading.
    /// </summary>
    public IObservableOneWayProperty<bool> IsLearningProcessDoneReading { get; }

    /// <summary>
    /// Gets refresh learning process done status.
    /// </summary>
    public IAsyncRelayCommand<Unit, bool> RefreshLearningProcessDoneStatus { get; }

    /// <summary>
    /// Gets is calculation process done status.
    /// </summary>
    public IObservableOneWayProperty<bool> IsCalculationProcessDoneStatus { get; }

    /// <summary>
    /// Gets is calculation process done reading.
    /// </summary>
    public IObservableOneWayProperty<bool> IsCalculationProcessDoneReading { get; }

    /// <summary>
    /// Gets refresh calculation process done status.
    /// </summary>
    public IAsyncRelayCommand<Unit, bool> RefreshCalculationProcessDoneStatus { get; }

    /// <summary>
    /// Gets can interact with calculation status.
    /// </summary>
    public IObservableOneWayProperty<bool> CanInteractWithCalculationStatus { get; }

    /// <summary>
    /// Gets can run calculation.
    /// </summary>
    public IObservableOneWayProperty<bool> CanRunCalculation { get; }

    /// <summary>
    /// Reads autostart in key.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>
    /// True if successful, false otherwise.
    /// </returns>
    private async Task<bool> ReadAutostartInKeyAsync(CancellationToken cancellationToken) {
        // Sets the busy flag that disables this same command until the read finishes.
        isLearningProcessDoneReading.IsBusy = true;
        try {
            var readInDataResponse = await mediator.AutostartDataAsync(
                Bussiness.Api.DeviceInteraction.AutostartDataFlags.In,
                cancellationToken);

            // An exception from the await skips this line, and the finally block still clears the
            // busy flag.
            var result = SetAutostartInKey(readInDataResponse.In);

            return result;
        } finally {
            isLearningProcessDoneReading.IsBusy = false;
        }
    }

    /// <summary>
    /// Reads autostart out key.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>
    /// True if successful, false otherwise.
    /// </returns>
    private async Task<bool> ReadAutostartOutKeyAsync(CancellationToken cancellationToken) {
        // Sets the busy flag that disables this same command and the calculation interaction until
        // the read finishes.
        isCalculationProcessDoneReading.IsBusy = true;
        try {
            var readOutDataResponse = await mediator.AutostartDataAsync(
                Bussiness.Api.DeviceInteraction.AutostartDataFlags.Out,
                cancellationToken);

            // As with the input key, the finally block clears the busy flag even on an exception.
            var result = SetAutostartOutKey(readOutDataResponse.Out);

            return result;
        } finally {
            isCalculationProcessDoneReading.IsBusy = false;
        }
    }

    /// <summary>
    /// Interprets the id's bytes in machine byte order as a descriptor. Calculation is allowed for
    /// every algorithm except KeyLoad.
    /// </summary>
    private void SetAutostartCanRunCalc(uint deviceId) {
        var descriptorInfo = DescriptorInfo.FromByteArray(BitConverter.GetBytes(deviceId));

        var result = descriptorInfo.AlgorithmId != AlgorithmID.KeyLoad;
        canRunCalculation.Value = result;
    }

    /// <summary>
    /// Sets autostart in key.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>
    /// True if successful, false otherwise.
    /// </returns>
    private bool SetAutostartInKey(IEnumerable<byte> input) {
        // Any non-empty key counts as done. An empty sequence means not done, and a null one
        // throws.
        var result = input.Any();
        isLearningProcessDone.Value = result;
        return result;
    }

    /// <summary>
    /// Sets autostart out key.
    /// </summary>
    /// <param name="output">The output.</param>
    /// <returns>
    /// True if successful, false otherwise.
    /// </returns>
    private bool SetAutostartOutKey(IEnumerable<byte> output) {
        // Any non-empty key counts as done. An empty sequence means not done, and a null one
        // throws.
        var result = output.Any();
        isCalculationProcessDone.Value = result;
        return result;
    }

    /// <summary>
    /// Both busy flags are set together because a single All request fills both statuses. The
    /// finally block clears them even when the read fails or is cancelled.
    /// </summary>
    private static async Task RunKeyCalculationStatusInitialize(KeyCalculationStatusViewModel self,
        CancellationToken cancellationToken) {
        self.isLearningProcessDoneReading.IsBusy = true;
        self.isCalculationProcessDoneReading.IsBusy = true;
        try {
            var readInDataResponse = await self.mediator.AutostartDataAsync(
                Bussiness.Api.DeviceInteraction.AutostartDataFlags.All,
                cancellationToken);

            // The calculation permission is set from the id before the key statuses are shown.
            self.SetAutostartCanRunCalc(readInDataResponse.Id);
            self.SetAutostartOutKey(readInDataResponse.Out);
            self.SetAutostartInKey(readInDataResponse.In);
        } finally {
            self.isLearningProcessDoneReading.IsBusy = false;
            self.isCalculationProcessDoneReading.IsBusy = false;
        }
    }
}
