using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;

using Author.GlobalConf;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Specialized;

/// <summary>
/// Реализация специализированного сканера устройств предназначенного для поиска и конфигурирования Bluetooth-устройств (SPP).
/// </summary>
/// <remarks>
/// Данная реализация работает через посредника <see cref="MediatorService"/> и журнал событий <see cref="ILogger"/>.
/// <br/>
/// Это специализированная реализация для устройств которые не могут предоставлять структурированный ответ на конфигурационные сообщения
/// вследствие этого алгоритм начало поиска выглядит следующим образом:
/// 1) Проверка на перевод устройства в бутлоадер (DFU-Ready).
/// 2) Если это не так тогда чтение настроек и основных характеристик устройства требующихся для успешного определения состояния устройства: 
///    Версия прошивки, Ревизия прошивки, Серийный номер, Техническая информация.
/// </remarks>
internal sealed class PelvitixBtDeviceDiscoverer : IDeviceDiscoverer
{
	/// <summary>
	/// Shared by every call: each command retries up to 3 times with a 1 s send timeout.
	/// </summary>
	private static readonly CommandArguments DefaultCommandArguments = new CommandArguments
	{
		MaxRetryCount = 3,
		DeviceTimings = new DeviceTimings { SendTimeout = TimeSpan.FromSeconds(1) }
	};

	private readonly MediatorService mediator;
	private readonly ILogger logger;

	public PelvitixBtDeviceDiscoverer(MediatorService mediator, ILogger logger)
	{
		this.mediator = mediator;
		this.logger = logger;
	}

	/// <summary>
	/// Returns Accepted for any non-null device unless cancelled before it starts. Failed reads
	/// store placeholder values and do not fail discovery.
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

		// This device cannot answer structured configuration messages, so its type selects the
		// server code the session is sent to.
		var deviceTypeIDENTITY = device.NRFDeviceType;
		// A device advertising DFU gets no session. Its firmware fields are reset to invalid so
		// stale values are not shown, then it is accepted.
		if(device.LowLevelDevice.AdvertisingData.IsDFU)
		{
			device.UpdateBootloaderMode(true);
			device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
			device.UpdateSTMRevision(default);
			device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
			device.UpdateDescriptorName(String.Empty);

			logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => NRF Bootloader");

			await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);
			return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
		}

		var client = new IglaSession(device, logger) { OverrideDestType = deviceTypeIDENTITY.NRFDeviceTypeToServerCode() };
		device.UpdateBootloaderMode(false);
		// Published before any read, so subscribers first see the values left from the previous
		// pass, the bootloader flag already cleared.
		await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

		var version = ((await client.GetNRFVersionAsync(DefaultCommandArguments, cancellationToken)
									   .FreeContext()) is { IsSuccess: true } versionResult) ? versionResult.Value : FirmwareNumericVersion.InvalidVersion;
		device.UpdateNRFVersion(version);
		// The device's single firmware fills both the NRF and STM version; a failed read sets both
		// to InvalidVersion.
		device.UpdateSTMVersion(version);

		var revision = ((await client.GetNRFRevisionAsync(DefaultCommandArguments, cancellationToken)
									   .FreeContext()) is { IsSuccess: true } revisionTimeStamp) ? revisionTimeStamp.Value : default;
		// A failed read stores the default revision in both fields.
		device.UpdateNRFRevision(revision);
		device.UpdateSTMRevision(revision);

		if(flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
		{
			var deviceSerialNumberResult = await client.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken)
													   .FreeContext();
			device.UpdateDeviceSerialNumber((deviceSerialNumberResult) ? deviceSerialNumberResult.Value : "n/a");
		}

		if(flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
		{
			var manufactoryInfoResult = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken)
													.FreeContext();
			device.UpdateManufactoryInfo((manufactoryInfoResult) ? manufactoryInfoResult.Value : "n/a");
		}

		// Set even when reads above failed, because each failure already stored a placeholder.
		device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
		if(flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
		{
			await client.DisconnectAsync()
						.FreeContext();
		}

		logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

		return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
	}
}
