/*
 * Keeps one device setting's view state: it loads the value from the device through the sidecar's
 * interop, keeps a snapshot of what the device reported next to the user's editable bytes, and
 * writes the edits back. The acquire and save commands run async tasks that mark work on the
 * shared working-data notifier, and their results go to the OnAfter handlers. Those handlers
 * update the type, access, data, snapshot, save outcome and load state, in that order. Derived
 * properties (pending changes, failure badge, state transition, writability) recompute from the
 * private properties on the main thread. Change detection stays off until the first acquire clears
 * FirstTimeLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings
{
    public sealed class SettingRepresentationalViewModel : ObservableViewModel
    {
        private readonly MediatorService mediator;

        private readonly LightweightObservableTwoWayProperty<PARAM_ACCESS_TYPE> accessTypeSubject;
        private readonly LightweightObservableTwoWayProperty<PARAM_DATA_TYPE> dataTypeSubject;
        /// <summary>
        /// Previous and current state together form the transition pair; ChangeDynamicState shifts
        /// current into previous before setting the new value, so it starts as NoAction → Loading.
        /// </summary>
        private readonly LightweightObservableTwoWayProperty<RepresentationDynamicState> previousDynamicState;
        private readonly LightweightObservableTwoWayProperty<RepresentationDynamicState> currentDynamicState;
        /// <summary>
        /// Snapshot of the last value reported by the device; comparing it with Data is what
        /// reveals user edits.
        /// </summary>
        private readonly LightweightObservableTwoWayProperty<byte[]> originalData;
        private readonly LightweightObservableTwoWayProperty<RepresentationSaveState> saveState;
        private readonly LightweightObservableTwoWayProperty<RepresentationActualState> representationState;
        private readonly WorkingDataSet workingDataSet;

        public SettingRepresentationalViewModel(MediatorService mediator, ISettingSidecar sidecar, WorkingDataSet workingDataSet)
        {
            this.mediator = mediator ?? throw new System.ArgumentNullException(nameof(mediator));
            Sidecar = sidecar ?? throw new System.ArgumentNullException(nameof(sidecar));
            this.workingDataSet = workingDataSet ?? throw new System.ArgumentNullException(nameof(workingDataSet));

            accessTypeSubject = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain<PARAM_ACCESS_TYPE>()
                .DisposeWithin(RegisterSubscription);

            dataTypeSubject = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain<PARAM_DATA_TYPE>()
                .DisposeWithin(RegisterSubscription);

            previousDynamicState = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(RepresentationDynamicState.NoAction)
                .DisposeWithin(RegisterSubscription);

            currentDynamicState = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(RepresentationDynamicState.Loading)
                .DisposeWithin(RegisterSubscription);

            originalData = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(System.Array.Empty<byte>())
                .DisposeWithin(RegisterSubscription);

            saveState = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(RepresentationSaveState.Default)
                .DisposeWithin(RegisterSubscription);

            representationState = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(RepresentationActualState.NotYetLoaded)
                .DisposeWithin(RegisterSubscription);

            Name = PropertyFactory
                .CreateProxyOneWayPropertyNotifyOnMain(sidecar.Name)
                .DisposeWithin(RegisterSubscription);

            Data = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain(System.Array.Empty<byte>())
                .DisposeWithin(RegisterSubscription);

            FirstTimeLoad = new BooleanNotifier(TaskEx.MainThreadScheduler, initialValue: true)
                .DisposeWithin(RegisterSubscription);

            // Emits false while FirstTimeLoad is set, otherwise whether Data differs from
            // OriginalData, recomputed whenever any of the three changes.
            HasChangesInside = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(FirstTimeLoad.CombineLatest(OriginalData, Data, HasChangesInsideCombiner))
                .DisposeWithin(RegisterSubscription);

            // The badge is raised only by a failed save and is cleared when an acquire resets
            // saveState to Default.
            HasBadgeNotification = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(saveState.Select(e => e == RepresentationSaveState.Failed))
                .DisposeWithin(RegisterSubscription);

            DynamicStateTransition = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(previousDynamicState.CombineLatest(currentDynamicState, ValueTupleBuilder.AsValueTupleOptimized))
                .DisposeWithin(RegisterSubscription);

            // Re-evaluated only when AccessType emits, so Sidecar.CurrentForceMode is read at that
            // moment and not tracked afterwards.
            CanBeWritten = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(AccessType.Select(CanBeWrittenSelector))
                .DisposeWithin(RegisterSubscription);

            AcquireRemoteData = CommandFactory
                .FromTask<InteropResult>(RunAcquireRemoteDataAsync)
                .DisposeWithin(RegisterSubscription);

            SaveRemoteData = CommandFactory
                .FromTask<InteropResult>(RunSaveRemoteDataAsync)
                .DisposeWithin(RegisterSubscription);

            // Each command's result is routed to its OnAfter handler, which applies it to the view
            // state.
            AcquireRemoteData.AsObservable().Subscribe(OnAfterAcquireRemoteData)
                .DisposeWithin(RegisterSubscription);

            SaveRemoteData.AsObservable().Subscribe(OnAfterSaveRemoteData)
                .DisposeWithin(RegisterSubscription);
        }

        public ISettingSidecar Sidecar { get; }

        public IObservableOneWayProperty<string> Name { get; }

        public IAsyncRelayCommand<System.Reactive.Unit, InteropResult> AcquireRemoteData { get; }

        public IAsyncRelayCommand<System.Reactive.Unit, InteropResult> SaveRemoteData { get; }

        public BooleanNotifier FirstTimeLoad { get; }

        public IObservableOneWayProperty<bool> HasChangesInside { get; }

        public IObservableOneWayProperty<bool> HasBadgeNotification { get; }

        public IObservableOneWayProperty<RepresentationSaveState> SaveState => saveState;

        public IObservableOneWayProperty<RepresentationDynamicState> DynamicState => currentDynamicState;

        public IObservableOneWayProperty<RepresentationActualState> RepresentationState => representationState;

        public IObservableOneWayProperty<(RepresentationDynamicState previous, RepresentationDynamicState current)> DynamicStateTransition { get; }

        public IObservableOneWayProperty<PARAM_ACCESS_TYPE> AccessType => accessTypeSubject;

        public IObservableOneWayProperty<PARAM_DATA_TYPE> DataType => dataTypeSubject;

        public IObservableTwoWayProperty<byte[]> Data { get; }

        public IObservableOneWayProperty<byte[]> OriginalData => originalData;

        public IObservableOneWayProperty<bool> CanBeWritten { get; }

        protected override void OnDispose()
        {
            // Sidecar details are cleaned up before the base disposal tears down the registered
            // subscriptions.
            Sidecar.SettingDetails.Cleanup();
            base.OnDispose();
        }

        private async Task<InteropResult> RunAcquireRemoteDataAsync(CancellationToken ct)
        {
            // The process handle is released in finally, so the shared working-data notifier
            // (shown by SettingsViewModel as processing) is cleared even when the device call
            // throws or is cancelled.
            System.IDisposable? currentProcess = workingDataSet.SettingsWorkNotifier.ProcessStart();

            try
            {
                ChangeDynamicState(RepresentationDynamicState.Loading);

                // Device properties are fetched once and passed to both the details download and
                // the interop read.
                IDeviceProperties properties = await mediator.GetCurrentDevicePropertiesAsync(ct).FreeContext();
                await Sidecar.SettingDetails.DownloadFromDevice(mediator, properties, ct).FreeContext();

                return await Sidecar.DeviceInteroperability.FromDeviceAsync(mediator, properties, ct).FreeContext();
            }
            finally
            {
                currentProcess?.Dispose();
            }
        }

        private async Task<InteropResult> RunSaveRemoteDataAsync(CancellationToken ct)
        {
            System.IDisposable? currentProcess = workingDataSet.SettingsWorkNotifier.ProcessStart();

            try
            {
                ChangeDynamicState(RepresentationDynamicState.Saving);
                IDeviceProperties properties = await mediator.GetCurrentDevicePropertiesAsync(ct).FreeContext();
                // Sends the user's current edited bytes; the device's reply is checked afterwards
                // in OnAfterSaveRemoteData.
                return await Sidecar.DeviceInteroperability.ToDeviceAsync(mediator, properties, Data.Value, ct).FreeContext();
            }
            finally
            {
                currentProcess?.Dispose();
            }
        }

        private void OnAfterAcquireRemoteData(InteropResult interop)
        {
            // Type and access must be set before ResetDefaultDataState and ChangeViewModelState,
            // because both read DataType, AccessType and OriginalData.
            dataTypeSubject.Value = interop.Type;
            accessTypeSubject.Value = interop.Access;
            Data.Value = interop.Data;

            ResetDefaultDataState(Data.Value);
            ChangeViewModelState();
            ChangeDynamicState(RepresentationDynamicState.NoAction);

            if (saveState.Value != RepresentationSaveState.Default)
                saveState.Value = RepresentationSaveState.Default;

            // Clearing FirstTimeLoad after the first acquire is what lets HasChangesInside start
            // reporting differences.
            if (FirstTimeLoad.Value)
                FirstTimeLoad.SwitchValue();
        }

        private void OnAfterSaveRemoteData(InteropResult interop)
        {
            // A save counts as successful only if the device reports back the same type, access
            // and bytes as the local state; e.g. local {1,2} and returned {1,3} gives Failed and
            // raises the badge.
            saveState.Value = IsUserStateSynchronizedWithDeviceState(interop.Type, interop.Access, interop.Data)
                ? RepresentationSaveState.Success
                : RepresentationSaveState.Failed;

            ChangeDynamicState(RepresentationDynamicState.NoAction);

            // The snapshot becomes the device's reply, so HasChangesInside now compares the edits
            // against what the device actually holds.
            originalData.Value = interop.Data;
        }

        /// <summary>
        /// Copies the bytes into a new array so the snapshot does not share storage with Data; an
        /// empty input leaves the previous snapshot in place.
        /// </summary>
        private void ResetDefaultDataState(in ReadOnlySpan<byte> data)
        {
            if (data.IsEmpty)
                return;

            int count = data.Length;
            byte[] copy = new byte[count];
            for (int i = 0; i < count; i++)
                copy[i] = data[i];

            originalData.Value = copy;
        }

        private void ChangeViewModelState()
        {
            // FailedToLoad when there is no access, no data type and no bytes; otherwise
            // NotAvailableWarning if access is not READ_WRITE and the snapshot is empty; otherwise
            // Success.
            if (IsErrorRepresentationState())
                representationState.Value = RepresentationActualState.FailedToLoad;
            else
            {
                if ((AccessType.Value != PARAM_ACCESS_TYPE.READ_WRITE) && PartiallyProblemRepresentationState())
                    representationState.Value = RepresentationActualState.NotAvailableWarning;
                else
                    representationState.Value = RepresentationActualState.Success;
            }
        }

        private bool IsErrorRepresentationState()
        {
            return (AccessType.Value == PARAM_ACCESS_TYPE.NO_ACCESS)
                && (DataType.Value == PARAM_DATA_TYPE.NO_DATA)
                && (OriginalData.Value is null || OriginalData.Value.Length == 0);
        }

        private bool PartiallyProblemRepresentationState()
        {
            if (OriginalData is null)
                return true;

            // True only for a non-null empty snapshot; a null array counts as no problem here.
            return OriginalData.Value is not null
                && !OriginalData.Value.Any();
        }

        private bool IsUserStateSynchronizedWithDeviceState(
            PARAM_DATA_TYPE type,
            PARAM_ACCESS_TYPE access,
            IEnumerable<byte> data)
        {
            bool equalType = type == DataType.Value;
            bool equalAccess = access == AccessType.Value;
            bool equalData = Data.Value.SequenceEqual(data);

            return equalType
                && equalAccess
                && equalData;
        }

        private void ChangeDynamicState(RepresentationDynamicState state)
        {
            // A repeated state is ignored so the stored previous state is not overwritten by the
            // same value; Loading then Loading keeps NoAction → Loading.
            if (state == DynamicState.Value)
                return;

            previousDynamicState.Value = DynamicState.Value;
            currentDynamicState.Value = state;
        }

        private bool CanBeWrittenSelector(PARAM_ACCESS_TYPE paramAccess)
        {
            // A force mode other than DoNothing overrides the device access: WriteMode gives true,
            // any other forced mode gives false; with DoNothing only READ_WRITE access is
            // writable.
            if (Sidecar.CurrentForceMode != ForceMode.DoNothing)
                return Sidecar.CurrentForceMode == ForceMode.WriteMode;

            else
                return paramAccess == PARAM_ACCESS_TYPE.READ_WRITE;
        }

        private static bool HasChangesInsideCombiner(bool firstTime, byte[]? original, byte[]? data)
        {
            #region local functions

            // An empty snapshot or empty user data never counts as a change; e.g. original {1,2}
            // with user {1,3} gives true, and user {} gives false.
            static bool CheckChangesFast(in ReadOnlySpan<byte> original, in ReadOnlySpan<byte> user)
            {
                if (original.IsEmpty)
                    return false;

                if (user.IsEmpty)
                    return false;

                return !user.SequenceEqual(original);
            }

            #endregion

            if (firstTime)
                return false;

            return CheckChangesFast(original, data);
        }
    }
}
