using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;

using Author.GlobalConf;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
/// Реализация сканера устройств для выполнения поиска Wired/Wireless/NRF-only устройств.
/// </summary>
/// <remarks>
/// Данная реализация работает через посредника <see cref="MediatorService"/> и журнал событий <see cref="ILogger"/>.
/// Поддерживаемые устройства: все.
/// <br/>
/// Особенностью данной реализации является то, что она универсальна и работает для всех поддерживаемых устройств
/// с таким ограничением, что определенные данные не могут быть определены на определенных платформах.
/// Алгоритм начала поиска выглядит таким образом:
/// 1) Если устройство имеет NRF и не в бутлоадере NRF, тогда чтение версии прошивки <see cref="IglaSession.GetNRFVersionAsync"/>.
/// 2) Если устройство Wireless, тогда чтение состояния устройства <see cref="IglaSession.GetNRFStateAsync"/>.
/// 3) Если устройство не в бутлоадере, то чтение настроек и основных характеристик устройства требующихся для успешного определения
///	   всех свойств устройства: Версия прошивки, Ревизия прошивки, Версия ПО, Ревизия ПО, Серийный номер, Техническая информация,
///	   Состояние БЭ (NRF Bootloader), Версия протокола, Аппаратная ревизия, Состояние STM, Текущий дескриптор.
/// <br/>
/// Для устройства UIMP20 <see cref="DeviceTypeIdentityExtensions.IsUIMP20DeviceType"/> производится чтение аппаратной ревизии.
/// </remarks>
internal sealed class FallbackDeviceDiscoverer : IDeviceDiscoverer
{
	private static readonly CommandArguments DefaultCommandArguments = new CommandArguments
	{
		MaxRetryCount = 3,
		DeviceTimings = new DeviceTimings { SendTimeout = TimeSpan.FromSeconds(1) }
	};

	private readonly MediatorService mediator;
	private readonly IEnvironmentService environmentService;
	private readonly ILogger logger;

	public FallbackDeviceDiscoverer(MediatorService mediator, IEnvironmentService environmentService, ILogger logger)
	{
		this.mediator = mediator;
		this.logger = logger;
		this.environmentService = environmentService;
	}

	/// <summary>
	/// Read order: NRF firmware, NRF state and protocol version for wireless devices, notification,
	/// UIMP20 hardware revision, STM state and firmware, serial number, manufactory info. Returns
	/// Zombied when the NRF state cannot be read, Discarded when it is neither ModeSlaveBlockedSystem
	/// nor ModeSlaveNoConnectionBootloader,
	/// otherwise Accepted.
	/// </summary>
	public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken)
	{
		if(cancellationToken.IsCancellationRequested)
		{
			return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("Discovery operation has been cancelled", cancellationToken);
		}

		if(device is null)
		{
			return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));
		}

		var iglaProtocolClient = new IglaSession(device, logger);

		var deviceTypeIDENTITY = device.NRFDeviceType;
		var isNRFOnlyDevice = deviceTypeIDENTITY.IsDeviceNRFOnly();
		var deviceWithoutNRF = deviceTypeIDENTITY.IsDeviceWithoutNRF();
		var isWireless = device.LowLevelDevice.IsWirelessDevice();
		var bootloaderNRF = device.LowLevelDevice.AdvertisingData.IsDFU;

		// An NRF-only device has no STM behind it, so every command is addressed to its NRF server
		// code.
		if(isNRFOnlyDevice)
		{
			iglaProtocolClient.OverrideDestType = deviceTypeIDENTITY.NRFDeviceTypeToServerCode();
		}

		// Skipped for devices without NRF and for NRF in DFU. If the version read fails, the NRF
		// version and revision keep their previous values.
		if(flags.HasFlagFast(DeviceReloadFlags.NRFFirmware)
		   && !(deviceWithoutNRF | bootloaderNRF))
		{
			var nrfVersion = await iglaProtocolClient.GetNRFVersionAsync(DefaultCommandArguments, cancellationToken)
													 .ConfigureAwait(false);
			if(nrfVersion)
			{
				device.UpdateNRFVersion((nrfVersion) ? nrfVersion.Value : FirmwareNumericVersion.InvalidVersion);
				// The revision is requested only from NRF firmware that supports it, or always for
				// NRF-only devices.
				if(NRFFirmwareFeatures.IsNRFRevisionSupported(nrfVersion.Value)
				   | isNRFOnlyDevice)
				{
					var revision = await iglaProtocolClient.GetNRFRevisionAsync(DefaultCommandArguments, cancellationToken)
														   .ConfigureAwait(false);
					device.UpdateNRFRevision((revision) ? revision.Value : default);
				}
			}
		}

		if(isWireless)
		{
			// A dual-mode NRF52 device must report ModeSlaveBlockedSystem, or the no-connection
			// bootloader mode, which is switched to ModeSlaveBlockedSystem. Both rejections set
			// DiscoveryFailure and disconnect before returning.
			if(deviceTypeIDENTITY.DeviceType.isDualModeNRF52Device()
			   && !(isNRFOnlyDevice | bootloaderNRF))
			{
				var nrfState = await iglaProtocolClient.GetNRFStateAsync(DefaultCommandArguments, cancellationToken)
													   .ConfigureAwait(false);
				if(!nrfState)
				{
					device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
					await iglaProtocolClient.DisconnectAsync()
											.ConfigureAwait(false);

					return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Zombied);
				}

				var state = nrfState.Value;
				if(state != CMD_NRF_ID_MODE.ModeSlaveBlockedSystem
				   && state != CMD_NRF_ID_MODE.ModeSlaveNoConnectionBootloader)
				{
					device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
					await iglaProtocolClient.DisconnectAsync()
											.ConfigureAwait(false);
					return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Discarded);
				}
				else if(state == CMD_NRF_ID_MODE.ModeSlaveNoConnectionBootloader)
				{
					await iglaProtocolClient.ModeChangedAsync(CommandArguments<CMD_NRF_ID_MODE>.CreateDefault(CMD_NRF_ID_MODE.ModeSlaveBlockedSystem), cancellationToken);
				}
			}

			// Sends the application version. The reply is the minimum supported firmware version;
			// a failure or NumericVersion.Invalid stores InvalidVersion.
			if(!(isNRFOnlyDevice | bootloaderNRF))
			{
				var supportedVersion = await iglaProtocolClient.SetProtocolVersionAsync(CommandArguments<VersionInfo>.CreateDefault(environmentService.Version), cancellationToken)
															   .ConfigureAwait(false);
				if(supportedVersion)
				{
					var konfigVersion = supportedVersion.Value;

					device.UpdateMinSupportedVersion((konfigVersion != NumericVersion.Invalid)
									? FirmwareNumericVersion.FromNumericVersion(konfigVersion)
									: FirmwareNumericVersion.InvalidVersion);
				}
				else
				{
					device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
				}
			}
		}

		// Published after the NRF and protocol reads but before the STM reads, so STM fields seen
		// here may still be stale.
		await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

		if(deviceTypeIDENTITY.IsUIMP20DeviceType()
		   && !isNRFOnlyDevice)
		{
			// The hardware revision is read as a one-byte setting; a failed read stores 0.
			var paramDescriptor = new SettingReadRequest<byte>
			{
				Destination = (DEST_CODE)0x1,
				Parameter = (PARAM_ID)0x52,
				MaxRetryCount = DefaultCommandArguments.MaxRetryCount,
				Timeout = DefaultCommandArguments.Timeout
			};

			var hardwareRevision = await iglaProtocolClient.GetParamAsync(paramDescriptor, cancellationToken)
															.ConfigureAwait(false);
			if(!hardwareRevision)
			{
				device.UpdateHardwareRevision(0);
			}
			else
			{
				device.UpdateHardwareRevision(hardwareRevision.Value.Data);
			}
		}

		if(!(isNRFOnlyDevice | bootloaderNRF))
		{
			// PlatformX devices are not asked for the STM state, so bootloader mode keeps its
			// previous value.
			if(!deviceTypeIDENTITY.IsPlatformXDevice())
			{
				var deviceState = await iglaProtocolClient.GetSTMStateAsync(DefaultCommandArguments, cancellationToken)
														  .ConfigureAwait(false);
				if(deviceState)
				{
					var state = deviceState.Value;
					device.UpdateBootloaderMode(state == SystemInfoStatus.Bootloader);
				}
			}

			if(!device.BootloaderModeProperty.Value)
			{
				if(flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
				{
					var revision = await iglaProtocolClient.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken)
														   .ConfigureAwait(false);
					if(revision)
					{
						device.UpdateSTMRevision(revision.Value);

						//
						// NOTE: Устройства iMSP, iKNV работают без NRF, но имеют собственную версию прошивки STM32
						//
						if(device.NRFDeviceType.DeviceType.isDualModeNRF52Device()
						   | deviceWithoutNRF)
						{
							// Read only after the revision succeeded; other device types keep
							// their previous STM version.
							var version = await iglaProtocolClient.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken)
																  .ConfigureAwait(false);
							if(version)
							{
								device.UpdateSTMVersion(version.Value);
							}
						}
					}
				}

				if(flags.HasFlagFast(DeviceReloadFlags.Descriptor))
				{
					var descriptorName = await iglaProtocolClient.GetDescriptorNameAsync(DefaultCommandArguments, cancellationToken)
																 .ConfigureAwait(false);
					if(descriptorName)
					{
						device.UpdateDescriptorName(descriptorName.Value);
					}
				}
			}
			else
			{
				// In bootloader the STM firmware fields are cleared so stale application values
				// are not shown.
				device.UpdateSTMRevision(default);
				device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
				device.UpdateDescriptorName(String.Empty);
			}

			if(flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
			{
				// DevKit_noReplace devices are not asked for a serial number; it keeps its
				// previous value.
				var contextDevice = !(device.NRFDeviceType.IsDeviceType(DEVICE.DevKit_noReplace) | bootloaderNRF);
				if(contextDevice)
				{
					var deviceSerialNumber = await iglaProtocolClient.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken)
																	 .ConfigureAwait(false);
					device.UpdateDeviceSerialNumber((deviceSerialNumber) ? deviceSerialNumber.Value : "n/a");
				}
			}
		}
		else
		{
			// NRF-only devices and NRF in DFU copy the NRF values into the STM fields. In DFU
			// these are the values stored before this pass, since the NRF reads were skipped.
			device.UpdateSTMRevision(device.NRFRevisionProperty.Value);
			device.UpdateSTMVersion(device.NRFVersionProperty.Value);
			device.UpdateDescriptorName(String.Empty);
		}

		if(flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo)
		   && !bootloaderNRF)
		{
			var manufactoryInfo = await iglaProtocolClient.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken)
														  .ConfigureAwait(false);
			device.UpdateManufactoryInfo((manufactoryInfo) ? manufactoryInfo.Value : "n/a");
		}

		// Applied after the notification, so subscribers learn of bootloader mode only on a later
		// event.
		if(bootloaderNRF)
		{
			device.UpdateBootloaderMode(true);
			device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
		}

		// Set even when reads above failed; failures leave placeholders or previous values.
		device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
		if(flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
		{
			await iglaProtocolClient.DisconnectAsync()
									.ConfigureAwait(false);
		}

		logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

		return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
	}
}
