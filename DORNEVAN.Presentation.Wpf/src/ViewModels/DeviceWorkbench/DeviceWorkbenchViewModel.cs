/*
 * Backs the device workbench page with the connected device's name, pane state and service-site
 * command from the shared WorkingDataSet, plus a disconnect command sent through the mediator. It
 * also derives boolean properties for which feature sections are supported, busy or available. The
 * support flags are recomputed with CombineLatest whenever device type, bootloader mode or
 * firmware versions change, using the static feature checks at the end of the class. The busy
 * flags come from mediator detach notifications and the settings work notifier, and some are fixed
 * at false. Each derived property is registered through RegisterSubscription.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;

using Author;

using IglaLib;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench
{
    public class DeviceWorkbenchViewModel : ObservableViewModel
    {
        readonly MediatorService mediator;
        readonly WorkingDataSet workingDataSet;

        public DeviceWorkbenchViewModel(MediatorService mediator, WorkingDataSet workingDataSet)
        {
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            this.workingDataSet = workingDataSet ?? throw new ArgumentNullException(nameof(workingDataSet));

            // DisconnectCommand must exist before IsActionsAreAvailable is built, because that
            // property observes the command's IsExecutingCommand.
            DisconnectCommand = CommandFactory.FromTask(DisconnectCommandFuncAsync)
                .DisposeWithin(RegisterSubscription);

            var deviceProperties = workingDataSet.CurrentDeviceProperties;
            var nrfDeviceType = deviceProperties.NRFDeviceType.WatchChanges;
            var bootloaderMode = deviceProperties.BootloaderMode.WatchChanges;
            var nrfVersion = deviceProperties.NRFVersion.WatchChanges;
            var stmVersion = deviceProperties.STMVersion.WatchChanges;

            // CombineLatest emits nothing until both watched properties have produced a value, and
            // after that it re-evaluates on every change to either.
            IsKeyCalculationSupported = Observable.CombineLatest(nrfDeviceType, bootloaderMode, IsKeyCalculationFeatureSupported)
                .CreateLightweightOneWayPropertyNotifyOnMain(false)
                .DisposeWithin(RegisterSubscription);

            // Firmware versions are passed in the order STM then NRF, which matches the parameter
            // order of IsSettingsFeatureSupported.
            IsSettingManagementSupported = Observable.CombineLatest(
                nrfDeviceType,
                bootloaderMode,
                stmVersion,
                nrfVersion,
                IsSettingsFeatureSupported
                ).CreateLightweightOneWayPropertyNotifyOnMain(false)
                .DisposeWithin(RegisterSubscription);

            // This flag uses the same inputs and the same check as IsSettingManagementSupported,
            // so the two always hold equal values.
            IsAdvancedSettingsSupported = Observable.CombineLatest(
                nrfDeviceType,
                bootloaderMode,
                stmVersion,
                nrfVersion,
                IsSettingsFeatureSupported
                ).CreateLightweightOneWayPropertyNotifyOnMain(false)
                .DisposeWithin(RegisterSubscription);

            // True only while the latest detach notification has Progress status; StartWith(false)
            // supplies a value before any notification arrives.
            IsDisconnectionProcessing = mediator.ObserveNotificationsAsReactive<DetachFromDeviceNotification>()
                .Select(e => e.Status is DetachStatus.Progress)
                .StartWith(false)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            // Observable.Return emits false once, so this property never changes.
            IsDeviceUpdateProcessing = Observable.Return(false)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            IsKeyCalculationProcessing = Observable.Return(false)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            // Follows the settings work notifier directly, with no starting value of its own.
            IsSettingsManagementProcessing = workingDataSet.SettingsWorkNotifier
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            IsAdditionalOptionsProcessing = Observable.Return(false)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            // Combines the detach progress with the disconnect command's executing state.
            // StartWith(true) supplies a value because CombineLatest waits until both sources have
            // emitted.
            IsActionsAreAvailable = Observable.CombineLatest(
                    IsDisconnectionProcessing,
                    DisconnectCommand.ObserveProperty(e => e.IsExecutingCommand),
                    Functors.BinaryNotOrOperator)
                .StartWith(true)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);

            // Derived from the settings work notifier, and true before that notifier emits.
            CanDisconnectFromDevice = workingDataSet.SettingsWorkNotifier
                .SelectInverted()
                .StartWith(true)
                .CreateProxyOneWayPropertyNotifyOnMain()
                .DisposeWithin(RegisterSubscription);
        }

        public IObservableTwoWayProperty<bool> OpenLeftPane
            => workingDataSet.OpenLeftPaneOnAllPages;
        public IObservableOneWayProperty<string> DeviceName
            => workingDataSet.CurrentDeviceName;
        public IAsyncRelayCommand<Unit, bool> DisconnectCommand { get; }

        public IObservableOneWayProperty<bool> IsActionsAreAvailable { get; }
        public IObservableOneWayProperty<bool> IsKeyCalculationSupported { get; }
        public IObservableOneWayProperty<bool> IsSettingManagementSupported { get; }
        public IObservableOneWayProperty<bool> IsAdvancedSettingsSupported { get; }
        public IObservableOneWayProperty<bool> IsDisconnectionProcessing { get; }
        public IObservableOneWayProperty<bool> IsDeviceUpdateProcessing { get; }
        public IObservableOneWayProperty<bool> IsKeyCalculationProcessing { get; }
        public IObservableOneWayProperty<bool> IsSettingsManagementProcessing { get; }
        public IObservableOneWayProperty<bool> IsAdditionalOptionsProcessing { get; }
        public IObservableOneWayProperty<bool> CanDisconnectFromDevice { get; }

        public IObservableOneWayProperty<bool> NavigateServiceSiteAvailable
            => workingDataSet.NavigateServiceSiteAvailable;
        public IAsyncRelayCommand<Unit, Uri> NavigateServiceSiteCommand
            => workingDataSet.NavigateServiceSiteCommand;

        private async Task<bool> DisconnectCommandFuncAsync(CancellationToken ct)
        {
            // The command result is the Disposed flag of the detach result.
            var result = await mediator.DetachFromCurrentDeviceAsync(ct);
            return result.Disposed;
        }

        private static bool IsKeyCalculationFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode)
        {
            // Bootloader mode disables key calculation whatever the device family.
            if (bootloaderMode)
            {
                return false;
            }

            // Only Autostart and IglaX family descriptors support key calculation.
            return device.IsAutostartFamilyDescriptor() ||
                   device.IsIglaXFamilyDescriptor();
        }

        private static bool IsSettingsFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode, FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
        {
            // The checks run in order, and the first one that matches decides the result.
            if (bootloaderMode)
            {
                return false;
            }

            // Main block check.
            if (!device.IsConfigurableDevice())
            {
                return false;
            }

            // Additional separate checks if needed.
            if (device.IsAutostartFamilyDescriptor())
            {
                // Autostart needs both the STM and the NRF version checks to pass; if either
                // fails, settings are unavailable.
                return stm.GreatherOrEqualsTo(1, 3) && nrf.GreatherOrEqualsTo(6, 1);
            }

            if (device.IsKeylessBlockFamilyDescriptor())
            {
                return stm.GreatherOrEqualsTo(3, 5) && nrf.GreatherOrEqualsTo(7, 1);
            }

            // IglaX, IglaM, IglaSlave and BT50M devices skip every firmware check once they are
            // configurable and not in bootloader mode.
            if (device.IsIglaXFamilyDescriptor())
            {
                return true;
            }

            if (device.IsIglaMFamilyDescriptor())
            {
                return true;
            }

            if (device.IsIglaSlaveFamilyDescriptor())
            {
                return true;
            }

            if (device.IsDeviceType(GlobalConf.DEVICE_TYPE.BT50M))
            {
                return true;
            }

            // Any other configurable device falls back to the NRF check alone, and its STM version
            // is ignored.
            return nrf.GreatherOrEqualsTo(7, 1);
        }
    }
}
