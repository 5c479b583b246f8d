/*
 * Flashes NRF firmware over BLE DFU in three stages: DFU initialization, bootloader enabling and
 * firmware upload. Each stage reports its status through mediator notifications, and the upload
 * also sends progress notifications. The current device comes from the connection manager's
 * session, and the checks confirm that the device and its manager offer the BLE extensions needed.
 * Unless the device already advertises as DFU, it is switched to its bootloader, disconnected,
 * found again by address and made the current device. The init and firmware packets are then taken
 * from the request's archive and uploaded, and any failing step ends the run with a failed Result.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.Firmware.Internals;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF.Extensions;

using Author;

using IglaLib;

using Microsoft.Extensions.Logging;

using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class FlashDeviceNRFHandler : IQueryHandler<FlashDeviceNRFRequest, Result>
{
	/// <summary>
	/// Argument for the ModeChanged command that asks a device which is not NRF-only to enter its
	/// BLE bootloader; being static and read-only, one instance serves every request.
	/// </summary>
	private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedBleArg = new()
	{
		Input = CMD_NRF_ID_MODE.ENTER_BOOTLOADER_BLE,
		DeviceTimings = DeviceTimings.Default,
	};

	private readonly MediatorService mediator;
	private readonly IglaConnectionManager connectionManager;
	private readonly ILoggerFactory loggerFactory;

	public FlashDeviceNRFHandler(MediatorService mediator, IglaConnectionManager connectionManager, ILoggerFactory loggerFactory)
	{
		this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
		this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
	}

	/// <summary>
	/// Stops at the first failing step and returns that failure; stage notifications go from
	/// InProgress to Done, Error or Cancelled, and are published with a default token rather than
	/// the request's token.
	/// </summary>
	public async ValueTask<Result> HandleAsync(FlashDeviceNRFRequest request, CancellationToken cancellationToken)
	{
		// A request already cancelled returns Cancelled before the session is touched or any
		// notification is sent.
		if (cancellationToken.IsCancellationRequested)
		{
			return Result.Cancelled(cancellationToken);
		}

		// ------------------------ DFU INITIALIZATION ------------------------

		var sessionResult = this.connectionManager.SessionFromCurrentDevice();
		if (!sessionResult)
		{
			return Result.Error(sessionResult.Exception);
		}
		var session = sessionResult.Value;

		var device = session.Device;
		if (device is null)
		{
			// The exception is returned through the Result return type as a failed result; no
			// stage notification has been sent yet at this point.
			return new InvalidOperationException("Unable to get proper device to start NRF flashing request");
		}

		// Picks the switch route below: NRF-only devices switch through the low-level BLE
		// extension, others through the ModeChanged command.
		var nrfOnlyDevice = IglaLib.DeviceTypeRoutine.isNRFOnlyDevice(device.NRFDeviceType.DeviceType);
		var nrfVersion = session.Device.NRFVersionProperty.Value;

		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.InProgress), default);

		var lowLevelDevice = device.LowLevelDevice;
		var deviceManager = lowLevelDevice.Manager;
		// A device already advertising as DFU is flashed as it is, so the disconnect and the
		// address search further down are skipped.
		var isInBootloader = lowLevelDevice.AdvertisingData.IsDFU;

		var isSwitchToBootExtension = lowLevelDevice is IBleBootloaderSwitchExtension;
		var isDevByAddrExtension = deviceManager is IBleDeviceByAddress;

		{ // DFU move conditions
			// Only NRF-only devices need the bootloader switch extension, while the by-address
			// lookup is checked for every device, even one already in its bootloader.
			if (nrfOnlyDevice && !isSwitchToBootExtension)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Error), default);
				return new InvalidOperationException("Bootloader is not supported by this NRF device");
			}

			if (!isDevByAddrExtension)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Error), default);
				return new InvalidOperationException("IBleDeviceByAddress is not supported by current device provider");
			}

			// -------------- DFU INIT DONE -------------
		}
		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Done), default);

		// ------------------------ BOOTLOADER ENABLING ------------------------

		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.InProgress), default);

		{ // BOOTLOADER ENABLING
			if (nrfOnlyDevice)
			{
				if (!isInBootloader)
				{
					var switchResult = await ((IBleBootloaderSwitchExtension)lowLevelDevice).SwitchToBootloaderAsync(cancellationToken).ConfigureAwait(false);

					if (!switchResult)
					{
						// A switch that failed through cancellation is reported as Cancelled and
						// any other failure as Error; the returned failure is the same in both
						// cases.
						var status = switchResult.ErrorIs<OperationCanceledException>()
							? StageStatus.Cancelled
							: StageStatus.Error;
						await mediator.PublishNotificationAsync(
							new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, status), default);
						return new InvalidOperationException("Unable to switch to bootloader mode as NRF device");
					}


				}
			}
			else
			{
				// For these devices the bootloader state is read from the device property rather
				// than from advertising data.
				var isInBoot = device.BootloaderModeProperty.Value;
				if (!isInBoot)
				{
					var switchBleResult = await session.ModeChangedAsync(ModeChangedBleArg, cancellationToken);
					if (!switchBleResult)
					{
						var status = switchBleResult.ErrorIs<OperationCanceledException>()
							? StageStatus.Cancelled
							: StageStatus.Error;
						await mediator.PublishNotificationAsync(
							new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, status), default);
						return new InvalidOperationException("Unable to switch to bootloader mode via ModeChanged request");
					}
				}
			}

			// ----------- DFU BOOTLOADER DONE ------------
		}

		ILowLevelDevice bootloaderLowLevelDevice;
		if (!isInBootloader)
		{
			// The session is closed and SwapDeviceToSubbedAsync is called before searching,
			// because the device sought next is matched by a different address than the current
			// one.
			await session.DisconnectAsync().ConfigureAwait(false);

			var unsubResult = await this.connectionManager.SwapDeviceToSubbedAsync();
			if (!unsubResult)
			{
				return new InvalidOperationException("Unable to deactivate current device to start DFU");
			}

			// The search is cancelled after 10 seconds; it then ends as a failed result below.
			using var dfuSearchCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			dfuSearchCts.CancelAfter(TimeSpan.FromSeconds(10));
			// The lookup ends on a match, on the 10-second timeout or on request cancellation; the
			// current address is parsed inside the predicate, once per call of it.
			var getDfuDeviceResult = await ((IBleDeviceByAddress)deviceManager).GetDeviceByAddressAsync(
				addr =>
					{
						// Matches the device whose address is one above the current device's
						// address: if the current address parses to N, the match is N + 1.
						var addrVal = RFDeviceAddress.ParseBytes(lowLevelDevice.Address.GetAddressBytes());
						return  addr == addrVal + 1; },
				dfuSearchCts.Token).ConfigureAwait(false);

			if (!getDfuDeviceResult)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.Error), default);
				return new InvalidOperationException("Unable to get DFU-supported device by address");
			}

			bootloaderLowLevelDevice = getDfuDeviceResult.Value;
			// The found device is wrapped as a new device, marked as being in bootloader mode and
			// given the original's NRF device type, then made the connection manager's current
			// device.
			var newBootloaderIglaDeviceCredentials = IglaDevice.Create(bootloaderLowLevelDevice, this.loggerFactory);
			newBootloaderIglaDeviceCredentials.UpdateBootloaderMode(true);
			newBootloaderIglaDeviceCredentials.NRFDeviceType = device.NRFDeviceType;
			var changeMasterResult = await this.connectionManager.SwapDeviceAsync(newBootloaderIglaDeviceCredentials);
			if (!changeMasterResult)
			{
				return new InvalidOperationException("Unable to set bootloader device as current in connection manager", changeMasterResult.Exception);
			}
		}
		else
		{
			bootloaderLowLevelDevice = lowLevelDevice;
		}

		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.Done), default);

		// ------------------------ FIRMWARE UPLOADING ------------------------

		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.InProgress), default);
		// Uploading needs the DFU packet uploader extension on the bootloader device, whichever
		// way that device was obtained.
		if (bootloaderLowLevelDevice is not IBleDfuPacketUploaderExtension ext)
		{
			await mediator.PublishNotificationAsync(
				new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error), default);
			return new InvalidOperationException("DFU uploading extension is not supported by this device");
		}

		// Each percentage update publishes a progress notification; Progress<T> runs the handler
		// on the captured synchronization context or the thread pool, and the uploader does not
		// await the async lambda.
		var progress = new Progress<Gress.Percentage>(async p =>
			await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(p), default)
		);

		var firmwareInstaller = (IBleDfuPacketUploaderExtension)bootloaderLowLevelDevice;
		// Declared outside the try so the finally block can dispose whichever packet streams were
		// produced, also when a later step fails.
		Stream? initPacket = null, firmwarePacket = null;
		try
		{
			// Only the manifest's application entry is used; the archive reader is disposed when
			// the try block is left, before the finally disposes the packet streams.
			var content = request.Manifest.Get(DfuType.Application);
			using var archive = new SecureDfuArchiveReader(new(request.Archive));

			var decompressInit = await archive.DecompressInitPacketAsync(content, cancellationToken).ConfigureAwait(false);
			if (!decompressInit)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error), default);
				return new InvalidOperationException("Failed to decompress initial package");
			}
			initPacket = decompressInit.Value;

			var decompressFirmware = await archive.DecompressFirmwarePacketAsync(content, cancellationToken).ConfigureAwait(false);
			if (!decompressFirmware)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error), default);
				return new InvalidOperationException("Failed to decompress firmware package");
			}
			firmwarePacket = decompressFirmware.Value;

			// Both packets go up in one call, with progress reported through the handler above.
			var uploadResult = await firmwareInstaller.UploadDfuPackageAsync(initPacket, firmwarePacket, progress, cancellationToken).ConfigureAwait(false);
			if (!uploadResult)
			{
				await mediator.PublishNotificationAsync(
					new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error), default);
				return new InvalidOperationException("Failed to upload DFU package to device");
			}
		}
		finally
		{
			if (initPacket is not null)
			{
				await initPacket.DisposeAsync();
			}

			if (firmwarePacket is not null)
			{
				await firmwarePacket.DisposeAsync();
			}
		}

		// After a successful upload, the same SwapDeviceToSubbedAsync call used before the search
		// is made again.
		await connectionManager.SwapDeviceToSubbedAsync();

		await mediator.PublishNotificationAsync(
			new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Done), default);
		return Result.Ok();
	}


}
