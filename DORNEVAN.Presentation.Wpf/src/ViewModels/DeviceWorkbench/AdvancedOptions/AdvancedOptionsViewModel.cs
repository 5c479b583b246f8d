/*
 * Exposes, as bindable flags, which advanced device options the current device supports, plus the
 * live state of the user warning button. When the view appears, a scheduled task asks the mediator
 * for the device capabilities and copies each relevant capability bit into a property. It then
 * runs the reload command, which queries the button status through the mediator. The constructor
 * subscribes to that command: its results feed UserWarningButtonStatus, and its executing state
 * feeds IsUserWarningButtonDoneReading. Those subscriptions are registered for disposal with the
 * view model.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.Input;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using static DORNEVAN.Reactive.Ui.CommandFactory;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class AdvancedOptionsViewModel : ObservableViewModel
    {
        /// <summary>
        /// Every device query in this class goes through this mediator, so a null one is rejected
        /// at construction.
        /// </summary>
        private readonly MediatorService mediator;

        public AdvancedOptionsViewModel(MediatorService mediator, WorkingDataSet workingDataSet)
        {
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));

            // The command wraps RunUserWarningButtonReloadAsync and is itself registered for
            // disposal along with the subscriptions below.
            UserWarningButtonStatusReload = FromTask(RunUserWarningButtonReloadAsync)
                .DisposeWithin(RegisterSubscription);
            // The inverted IsExecutingCommand makes IsUserWarningButtonDoneReading false while a
            // status query runs and true once it has finished.
            UserWarningButtonStatusReload
                .ObserveProperty(c => c.IsExecutingCommand, true)
                .SelectInverted()
                .Subscribe(e => IsUserWarningButtonDoneReading = e)
                .DisposeWithin(RegisterSubscription);
            // Each value the command produces is written to UserWarningButtonStatus, so the
            // property changes only after a reload completes. The value is true only for an Active
            // button.
            UserWarningButtonStatusReload
                .Subscribe(e => UserWarningButtonStatus = e)
                .DisposeWithin(RegisterSubscription);
        }

        #region Data

        /// <summary>
        /// The support flags below default to false and are set in ViewAppearedAsync; if the device
        /// does not report AdvancedOptions, they keep that default.
        /// </summary>
        private bool isResetUserSettingsSupported;
        public bool IsResetUsedSettingsSupported
        {
            get => isResetUserSettingsSupported;
            set => SetPropertyAndNotify(() => IsResetUsedSettingsSupported, ref isResetUserSettingsSupported, value);
        }

        private bool isResetAllSettingsSupported;
        public bool IsResetAllSettingsSupported
        {
            get => isResetAllSettingsSupported;
            set => SetPropertyAndNotify(() => IsResetAllSettingsSupported, ref isResetAllSettingsSupported, value);
        }

        private bool isModernPairingSupported;
        public bool IsModernPairingSupported
        {
            get => isModernPairingSupported;
            set => SetPropertyAndNotify(() => IsModernPairingSupported, ref isModernPairingSupported, value);
        }

        private bool isKeyFobsPairingSupported;
        public bool IsKeyFobsPairingSupported
        {
            get => isKeyFobsPairingSupported;
            set => SetPropertyAndNotify(() => IsKeyFobsPairingSupported, ref isKeyFobsPairingSupported, value);
        }

        private bool isPhonesPairingSupported;
        public bool IsPhonesPairingSupported
        {
            get => isPhonesPairingSupported;
            set => SetPropertyAndNotify(() => IsPhonesPairingSupported, ref isPhonesPairingSupported, value);
        }

        private bool isSwitchToServiceModeSupported;
        public bool IsSwitchToServiceModeSupported
        {
            get => isSwitchToServiceModeSupported;
            set => SetPropertyAndNotify(() => IsSwitchToServiceModeSupported, ref isSwitchToServiceModeSupported, value);
        }

        /// <summary>
        /// Shares the StaySilentButtons bit with IsClearLearnedButtonsSupported, so a load gives
        /// both the same value; the two panic button flags likewise share the Sos bit.
        /// </summary>
        private bool isSwitchToLearningModeSupported;
        public bool IsSwitchToLearningModeSupported
        {
            get => isSwitchToLearningModeSupported;
            set => SetPropertyAndNotify(() => IsSwitchToLearningModeSupported, ref isSwitchToLearningModeSupported, value);
        }

        private bool isClearLearnedButtonsSupported;
        public bool IsClearLearnedButtonsSupported
        {
            get => isClearLearnedButtonsSupported;
            set => SetPropertyAndNotify(() => IsClearLearnedButtonsSupported, ref isClearLearnedButtonsSupported, value);
        }

        private bool isPanicButtonLearningModeSupported;
        public bool IsPanicButtonLearningModeSupported
        {
            get => isPanicButtonLearningModeSupported;
            set => SetPropertyAndNotify(() => IsPanicButtonLearningModeSupported, ref isPanicButtonLearningModeSupported, value);
        }

        private bool isPanicButtonResetSupported;
        public bool IsPanicButtonResetSupported
        {
            get => isPanicButtonResetSupported;
            set => SetPropertyAndNotify(() => IsPanicButtonResetSupported, ref isPanicButtonResetSupported, value);
        }

        /// <summary>
        /// Written by the constructor's subscription as the inverse of the reload command's
        /// executing state, not by ViewAppearedAsync.
        /// </summary>
        private bool isUserWarningButtonDoneReading;
        public bool IsUserWarningButtonDoneReading
        {
            get => isUserWarningButtonDoneReading;
            set => SetPropertyAndNotify(() => IsUserWarningButtonDoneReading, ref isUserWarningButtonDoneReading, value);
        }

        private bool isUserWarningButtonSupported;
        public bool IsUserWarningButtonSupported
        {
            get => isUserWarningButtonSupported;
            set => SetPropertyAndNotify(() => IsUserWarningButtonSupported, ref isUserWarningButtonSupported, value);
        }

        /// <summary>
        /// Takes no input and yields the button status; it runs at the end of ViewAppearedAsync
        /// and, being public, can be executed again from outside.
        /// </summary>
        public IAsyncRelayCommand<Unit, bool> UserWarningButtonStatusReload { get; }

        private bool userWarningButtonStatus;
        public bool UserWarningButtonStatus
        {
            get => userWarningButtonStatus;
            set => SetPropertyAndNotify(() => UserWarningButtonStatus, ref userWarningButtonStatus, value);
        }

        private bool isDfuSupported;
        public bool IsDFUSupported
        {
            get => isDfuSupported;
            set => SetPropertyAndNotify(() => IsDFUSupported, ref isDfuSupported, value);
        }

        #endregion

        #region Events

        /// <summary>
        /// Passes this as state, so the static worker needs no closure, and adds the scheduled run
        /// to the view's disposables.
        /// </summary>
        protected override void OnViewAppeared(ICollection<IDisposable> disposables)
        {
            TaskEx.RunScheduled(TaskEx.DefaultFactory, this, ViewAppearedAsync)
                .DisposeWith(disposables);
        }

        #endregion

        #region Implemnetation

        private static async Task ViewAppearedAsync(AdvancedOptionsViewModel self, CancellationToken ct)
        {
            var dtoResponse = await self.mediator.GetCurrentDeviceCapabilitiesAsync(ct);

            // Without the AdvancedOptions bit, the method returns before setting any flag or
            // running the reload, so every option stays false and the button status is not read.
            if (!dtoResponse.Caps.HasFlagFast(DeviceCaps.AdvancedOptions))
            {
                return;
            }

            // A bit field in which each property below is true when its bit is set; for example,
            // flags with only Sos set turn on both panic button properties and leave the rest
            // false.
            var flags = dtoResponse.AdvancedOptions;
            self.IsResetUsedSettingsSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.ResetUserSettings);
            self.IsResetAllSettingsSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.ResetAllSettings);

            self.IsModernPairingSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.ModernPairing);
            self.IsKeyFobsPairingSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.KeyFobPairing);
            self.IsPhonesPairingSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.PhonesPairing);

            self.IsSwitchToServiceModeSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.StaySilentSevices);
            self.IsSwitchToLearningModeSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.StaySilentButtons);
            self.IsClearLearnedButtonsSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.StaySilentButtons);

            self.IsPanicButtonLearningModeSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.Sos);
            self.IsPanicButtonResetSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.Sos);

            self.IsUserWarningButtonSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.IgnoreButton);

            self.IsDFUSupported = flags.HasFlagFast(DeviceAdvancedOptionsCaps.DeviceFirmwareUpdate);

            // Goes through the command rather than calling the worker directly, so the executing
            // and result subscriptions from the constructor fire.
            await self.UserWarningButtonStatusReload.ExecuteAsync(Unit.Default, false);
        }

        /// <summary>
        /// Queries the device in Status mode and maps the reply to a bool: true only for Active,
        /// false for any other status.
        /// </summary>
        private async Task<bool> RunUserWarningButtonReloadAsync(CancellationToken ct)
        {
            var status = await mediator.UserWarningButtonAsync(UserWarningButtonMode.Status, ct);
            // The enum is fully qualified because, inside this class, the bare name
            // UserWarningButtonStatus resolves to the property of the same name.
            return status.ButtonStatus == DORNEVAN.Bussiness.Api.DeviceInteraction.UserWarningButtonStatus.Active;
        }

        #endregion
    }
}
