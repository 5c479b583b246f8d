/*
 * Mirrors the current device's properties into read-only properties updated on the main thread,
 * and validates a chosen firmware file before allowing it to be flashed. Each device value
 * (bootloader mode, STM and NRF versions, STM build time, descriptor name, serial number) comes
 * from the working data set and gets a derived readiness flag. A validator attached to the
 * firmware path property checks the file through the mediator, compares it against the device and
 * the running application, and switches a private notifier. That notifier gates FlashCommand,
 * which loads the firmware model for the current path. Every property, notifier and command is
 * registered for disposal with the view model.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using IglaLib;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing; 

public class FlashFirmwareViewModel : ObservableViewModel {
	private readonly MediatorService mediator;
	private readonly IEnvironmentService environmentService;
	/// <summary>
	/// Written only by the validator; read by IsValidFirmware and used as the can-execute source of
	/// FlashCommand.
	/// </summary>
	private readonly BooleanNotifier isValidFirmware;

	public FlashFirmwareViewModel(MediatorService mediator, IEnvironmentService environmentService, WorkingDataSet workingDataSet) {
		this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
		this.environmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
		// The data set is checked separately because it is only read during construction and never
		// stored.
		if (workingDataSet is null) {
			throw new ArgumentNullException(nameof(workingDataSet));
		}

		var prop = workingDataSet.CurrentDeviceProperties;
		BootloaderMode = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.BootloaderMode.WatchChanges, false).DisposeWithin(RegisterSubscription);

		// Derived straight from the device's STM version stream, while IsStmFirmwareVersionReady
		// is derived from the StmFirmwareVersion property; both test against InvalidVersion and
		// start as false.
		IsStmFirmwareVersionAvailable = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.STMVersion.WatchChanges.Select(e => e != FirmwareNumericVersion.InvalidVersion), false).DisposeWithin(RegisterSubscription);
		StmFirmwareVersion = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.STMVersion.WatchChanges, (FirmwareNumericVersion?)null).DisposeWithin(RegisterSubscription);
		StmBuildDateTime = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.STMRevision.WatchChanges, default(DateTime)).DisposeWithin(RegisterSubscription);

		NrfFirmwareVersion = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.NRFVersion.WatchChanges, (FirmwareNumericVersion?)null).DisposeWithin(RegisterSubscription);

		DescriptorName = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.DescriptorName.WatchChanges, (string?)null).DisposeWithin(RegisterSubscription);
		SerialNumber = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(prop.ManufactoryInfo.WatchChanges, (string?)null).DisposeWithin(RegisterSubscription);

		IsStmFirmwareVersionReady = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(StmFirmwareVersion.Select(e => e != FirmwareNumericVersion.InvalidVersion), false).DisposeWithin(RegisterSubscription);
		IsStmBuildDateTimeReady = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(StmBuildDateTime.Select(e => default(DateTime).Equals(e) == false), false).DisposeWithin(RegisterSubscription);

		IsNrfFirmwareVersionReady = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(NrfFirmwareVersion.Select(e => e != FirmwareNumericVersion.InvalidVersion), false).DisposeWithin(RegisterSubscription);

		// Any occurrence of "n/a" marks the name as not ready, so both "n/a" and "Device n/a" give
		// false, as does null or empty.
		IsDescriptorNameReady = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(DescriptorName.Select(e => string.IsNullOrEmpty(e) == false && e.Contains("n/a") == false), false).DisposeWithin(RegisterSubscription);
		IsSerialNumberReady = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(SerialNumber.Select(e => string.IsNullOrEmpty(e) == false), false).DisposeWithin(RegisterSubscription);

		// On from the start of validation until ValidateSelectedFirmware returns, including the
		// 400 ms wait.
		IsFirmwareParsingInProgress = new BooleanNotifier(TaskEx.MainThreadScheduler, false).DisposeWithin(RegisterSubscription);
		isValidFirmware = new BooleanNotifier(TaskEx.MainThreadScheduler, false).DisposeWithin(RegisterSubscription);

		// Two-way bound to the data set's firmware path; the validator's returned string becomes
		// the property's error, and null means no error.
		FirmwareFullPath = PropertyFactory.CreateTwoWayPropertyNotifyOnMain(workingDataSet.CurrentFirwarePath, (string?)null)
			.SetValidateNotifyError(ValidateAndNotifyOnErrorAsync)
			.DisposeWithin(RegisterSubscription);
		// Starts empty and is not linked to FirmwareFullPath anywhere in this class.
		FirmwareMinimalPath = new ObservableTwoWayProperty<string>(TaskEx.MainThreadScheduler, string.Empty).DisposeWithin(RegisterSubscription);

		// StartWith(false) gives the property a value before the first validation finishes.
		IsValidFirmware = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(isValidFirmware.StartWith(false), false).DisposeWithin(RegisterSubscription);

		// The command can run only while isValidFirmware is on, so a path that has failed
		// validation or not yet passed it leaves it disabled.
		FlashCommand = CommandFactory.FromTask<BaseFirmwareModel>(isValidFirmware, ExecuteFlashCommand)
			.DisposeWithin(RegisterSubscription);
	}


	public IObservableOneWayProperty<bool> BootloaderMode { get; }

	public IObservableOneWayProperty<bool> IsStmFirmwareVersionAvailable { get; }
	public IObservableOneWayProperty<FirmwareNumericVersion> StmFirmwareVersion { get; }
	public IObservableOneWayProperty<bool> IsStmFirmwareVersionReady { get; }

	public IObservableOneWayProperty<DateTime> StmBuildDateTime { get; }
	public IObservableOneWayProperty<bool> IsStmBuildDateTimeReady { get; }

	public IObservableOneWayProperty<FirmwareNumericVersion> NrfFirmwareVersion { get; }
	public IObservableOneWayProperty<bool> IsNrfFirmwareVersionReady { get; }

	public IObservableOneWayProperty<string> DescriptorName { get; }
	public IObservableOneWayProperty<bool> IsDescriptorNameReady { get; }

	public IObservableOneWayProperty<string> SerialNumber { get; }
	public IObservableOneWayProperty<bool> IsSerialNumberReady { get; }

	public BooleanNotifier IsFirmwareParsingInProgress { get; }
	public IObservableTwoWayProperty<string> FirmwareMinimalPath { get; }
	public IObservableTwoWayProperty<string> FirmwareFullPath { get; }
	public IObservableOneWayProperty IsValidFirmware { get; }
	public IAsyncRelayCommand<Unit, BaseFirmwareModel> FlashCommand { get; }

	private async Task<BaseFirmwareModel> ExecuteFlashCommand(CancellationToken cancellationToken) {
		// Uses the path held at execution time and returns only the Firmware part of the
		// mediator's response.
		return (await mediator.FirmwareModelAsync(FirmwareFullPath.Value, cancellationToken)).Firmware;
	}

	private async Task<string?> ValidateAndNotifyOnErrorAsync(string path, CancellationToken ct) {
		// The progress flag is raised before the 400 ms wait, so it is already on while validation
		// has not yet started.
		IsFirmwareParsingInProgress.TurnOn();
		await TimeSpan.FromMilliseconds(400);
		var (isValid, error) = await ValidateSelectedFirmware(path, ct).FreeContext();
		IsFirmwareParsingInProgress.TurnOff();
		// The validity flag follows each validation result, so choosing a bad path after a good
		// one disables FlashCommand again.
		if (isValid) {
			isValidFirmware.TurnOn();
		} else {
			isValidFirmware.TurnOff();
		}
		return error;
	}

	/// <summary>
	/// Checks run in a fixed order and the first failure returns; a blank path or no current device
	/// yields invalid with a null error, so no message is shown but flashing stays disabled.
	/// </summary>
	private async Task<(bool isValid, string? error)> ValidateSelectedFirmware(string path, CancellationToken ct) {
		if (string.IsNullOrWhiteSpace(path)) {
			return (false, null);
		}

		var currentDevice = await mediator.GetCurrentDevicePropertiesAsync(ct);
		if (currentDevice is null) {
			return (false, null);
		}

		CheckFirmwareRequirementsResponse response = await mediator.CheckFirmwareRequirementsAsync(path, ct);
		if (!response.IsValid) {
			// Kept as the message for any Validation value not named in the switch below.
			var message = AppBase.DeviceWorkbench.FlashValidateCompatibilityUnknownErrorTitle;
			switch (response.Validation) {
				case FirmwareValidation.IsNotFindFile:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateFileNotFoundTitle);
					break;
				case FirmwareValidation.FileNotSupported:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateFileNotSupportedTitle);
					break;
				case FirmwareValidation.InvalidFileCrc:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityErrorCRCTitle);
					break;
				case FirmwareValidation.InvalidFileSize:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityInvalidFileSizeTitle);
					break;
				case FirmwareValidation.InvalidMetadataRevision:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityInvalidMetadataRevisionTitle);
					break;
				case FirmwareValidation.CantCreateBinaryFile:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityErrorMakeBinaryTitle);
					break;
				case FirmwareValidation.CantGetCpuType:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityErrorParsingTitle);
					break;
				case FirmwareValidation.CantLoadMetadata:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityParseMetadataErrorTitle);
					break;
				case FirmwareValidation.CantReadFile:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompatibilityFileReadErrorTitle);
					break;
				case FirmwareValidation.FirmwareRevisionIsDifferentFromDescriptor:
					message = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityDIfferentRevision);
					break;
			}
			return (false, message);
		}

		FirmwareNumericVersion nrfVersion = currentDevice.NRFVersion.Value;
		FirmwareNumericVersion minSupportedcVersion = currentDevice.MinSupportedVersion.Value;
		DeviceTypeIdentity deviceType = currentDevice.DescriptorDeviceType.Value;
		// The response is only cast after IsValid succeeded, so a valid response must carry a
		// CheckFirmwareModel.
		CheckFirmwareModel firmwareModel = (CheckFirmwareModel)response.Model;

		// Firmware built for another device type is rejected before any version comparison.
		if (firmwareModel.FirmwareType != deviceType.DeviceType) {
			string text1 = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityDIfferentTypes);
			return (false, text1);
		}

		// Outdated firmware is refused on devices whose NRF major version is 2 or higher; with NRF
		// 1.x it continues to the later checks.
		if (firmwareModel.IsOutdatedFirmware && nrfVersion.MajorVersion >= 2) {
			string text1 = CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityOldFirmwareNewHardwareTitle);
			return (false, text1);
		}

		// The NRF minimum applies only when the device reports a real NRF version and the firmware
		// is not outdated; for example a firmware minimum above the device's NRF version is
		// rejected with that minimum in the message.
		if (nrfVersion != FirmwareNumericVersion.InvalidVersion && !firmwareModel.IsOutdatedFirmware) {
			if (firmwareModel.NRFMinVersion > nrfVersion) {
				string text1 = ZeroString.Format(
					CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityNRFVersion1),
					firmwareModel.NRFMinVersion.ToString());
				return (false, text1);
			}
		}

		// The running application's own version must be at least the device's minimum supported
		// version; the message names the application and the required version.
		if (environmentService.AsFirmwareNumericVersion() < minSupportedcVersion) {
			string text1 = ZeroString.Format(
				CultureService.GetCurrentCulture().I18n(() => AppBase.DeviceWorkbench.FlashValidateCompabilityFlasherVersion2),
				environmentService.ApplicationName,
				minSupportedcVersion.ToString());
			return (false, text1);
		}

		// Reached only when every compatibility check passed, so no error text is returned.
		return (true, null);
	}
}
