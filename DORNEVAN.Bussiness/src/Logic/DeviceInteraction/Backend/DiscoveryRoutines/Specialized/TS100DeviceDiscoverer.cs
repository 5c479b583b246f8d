using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

using IglaLib;

using Microsoft.Extensions.Logging;
using DORNEVAN.Common.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Specialized;

/// <summary>
/// Реализация специализированного сканера устройств предназначенного для поиска и конфигурирования USB-устройств (CDC)
/// платформы iTS-100.
/// </summary>
/// <remarks>
/// Данная реализация работает через посредника <see cref="MediatorService"/> и журнал событий <see cref="ILogger"/>.
/// <br/>
/// Это специализированная реализация для устройств которые не могут предоставлять структурированный ответ на конфигурационные сообщения
/// вследствие этого алгоритм начало поиска выглядит следующим образом:
/// 1) Чтение состояния устройства (Бутлоадер или Приложение).
/// 2) Если устройство не в бутлоадере, то чтение настроек и основных характеристик устройства требующихся для успешного определения состояния устройства: 
///    Ревизия прошивки, Версия прошивки, Техническая информация.
/// </remarks>
internal sealed class TS100DeviceDiscoverer : IDeviceDiscoverer
{
	private static readonly CommandArguments DefaultCommandArguments = new CommandArguments
	{
		MaxRetryCount = 3,
		DeviceTimings = new DeviceTimings { SendTimeout = TimeSpan.FromSeconds(1) }
	};

	private readonly MediatorService mediator;
	private readonly ILogger logger;

	public TS100DeviceDiscoverer(MediatorService mediator, ILogger logger)
	{
		this.mediator = mediator;
		this.logger = logger;
	}

	/// <summary>
	/// The STM state is read first because a device in bootloader cannot answer the firmware and
	/// info reads.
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

		var client = new IglaSession(device, logger);

		var deviceState = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken)
									  .FreeContext();
		// If the state read fails, bootloader mode keeps its previous value, and that value
		// decides the branch below.
		if(deviceState)
		{
			var isBootloader = deviceState.Value == SystemInfoStatus.Bootloader;
			device.UpdateBootloaderMode(isBootloader);
			if(isBootloader)
			{
				// Fields are cleared and the status set before the notification, so subscribers
				// see the final bootloader state in one event.
				device.UpdateSTMRevision(default);
				device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);

				device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
			}
		}

		// Published on both paths, before the firmware reads.
		await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

		if(device.BootloaderModeProperty.Value)
		{
			logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Bootloader");

			return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
		}

		// A failed read stores the default revision or InvalidVersion; without this flag the STM
		// fields keep their previous values.
		if(flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
		{
			//
			// NOTE: For operate iTS-100 without bootloader
			//
			var revision = (await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken)
										.FreeContext()) is { IsSuccess: true } revisionResult ? revisionResult.Value : default;
			device.UpdateSTMRevision(revision);

			var version = (await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken)
									   .FreeContext()) is { IsSuccess: true } versionResult ? versionResult.Value : FirmwareNumericVersion.InvalidVersion;
			device.UpdateSTMVersion(version);
		}

		if(flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
		{
			var manufactoryInfoResult = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken)
													.FreeContext();
			device.UpdateManufactoryInfo((manufactoryInfoResult) ? manufactoryInfoResult.Value : "n/a");
		}

		// Set even when reads above failed; each failure already stored a placeholder.
		device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
		// The session stays open unless the caller asks for a disconnect.
		if(flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
		{
			await client.DisconnectAsync()
						.FreeContext();
		}

		logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

		return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
	}
}
