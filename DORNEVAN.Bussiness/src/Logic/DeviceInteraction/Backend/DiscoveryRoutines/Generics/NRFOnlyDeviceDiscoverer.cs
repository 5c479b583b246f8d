/*
 * Discovers a device through its NRF side: a device advertising DFU is marked as in bootloader and
 * accepted at once, otherwise a session asks for the NRF state and the reply decides whether the
 * device is accepted, discarded or zombied. An accepted device then gets its version and revision
 * and, when the reload flags ask for them, its serial number and manufactory info, with a fallback
 * value for each failed read. A state change notification is published before the detail reads,
 * and the session is disconnected on failure or when DisconnectAfterLoad is set.
 */
using Author.GlobalConf;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
/// Represents an device discovery routine that operates exclusively on NRF
/// </summary>
internal sealed class NRFOnlyDeviceDiscoverer : IDeviceDiscoverer
{
    /// <summary>
    /// Shared by every command in this class: up to 3 retries and a one-second send timeout.
    /// </summary>
    private static readonly CommandArguments DefaultCommandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1.0)
        }
    };

    private readonly MediatorService mediator;
    private readonly IEnvironmentService environmentService;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes new instance of <see cref="NRFOnlyDeviceDiscoverer"/>
    /// </summary>
    public NRFOnlyDeviceDiscoverer(MediatorService mediator, IEnvironmentService environmentService, ILogger logger)
    {
        this.mediator = mediator;
        this.environmentService = environmentService;
        this.logger = logger;
    }

    /// <inheritdoc />
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken)
    {
        // Cancellation is checked only here; later calls just get the token passed along.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("Discovery operation has been cancelled", cancellationToken);
        }

        if (device == null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));
        }

        DeviceTypeIdentity deviceType = device.NRFDeviceType;

        // No session is opened on this path; the version fields and descriptor name are reset so
        // values from an earlier discovery do not remain.
        if (device.LowLevelDevice.AdvertisingData.IsDFU)
        {
            device.UpdateBootloaderMode(true);
            device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
            device.UpdateSTMRevision(default);
            device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
            device.UpdateDescriptorName(string.Empty);
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => NRF Bootloader");
            await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }
        // The session's destination is taken from the device's NRF type, so commands go to the
        // server code that matches that type.
        IglaSession client = new(device, logger)
        {
            OverrideDestType = deviceType.NRFDeviceTypeToServerCode()
        };

        Result<CMD_NRF_ID_MODE> result = await client.GetNRFStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        // A failed state query marks discovery failure and returns Zombied rather than Discarded,
        // after a disconnect whose result is ignored.
        if (!result)
        {
            device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
            _ = await client.DisconnectAsync().FreeContext();
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Zombied);
        }
        else
        {
            CMD_NRF_ID_MODE mode = result.Value;
            // Any reply other than app mode or app-with-bootloader mode leads to Discarded.
            if (mode != CMD_NRF_ID_MODE.ID_NRF_APP && mode != CMD_NRF_ID_MODE.ID_NRF_APP_BOOTLOADER)
            {
                device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
                _ = await client.DisconnectAsync().FreeContext();
                return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Discarded);
            }
            else
            {
                if (mode == CMD_NRF_ID_MODE.ID_NRF_APP_BOOTLOADER)
                {
                    // A device reporting app-with-bootloader mode is asked to switch to app mode;
                    // the result of that request is ignored and discovery goes on either way.
                    _ = await client.ModeChangedAsync(CommandArguments<CMD_NRF_ID_MODE>.CreateDefault(CMD_NRF_ID_MODE.ID_NRF_APP), cancellationToken).FreeContext();
                }
            }
        }

        // The device answered in app mode, so any bootloader flag left by an earlier discovery is cleared.
        device.UpdateBootloaderMode(false);

        await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

        // This path clears the bootloader flag above, so this reads the value set for app mode on
        // the device.
        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => STM Bootloader");
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        // The NRF version and revision are stored in the STM version and revision properties; a
        // failed read stores the invalid version or the default date.
        Result<FirmwareNumericVersion> stmVersionResult = await client.GetNRFVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        FirmwareNumericVersion stmVersion = stmVersionResult ? stmVersionResult.Value : FirmwareNumericVersion.InvalidVersion;
        device.UpdateSTMVersion(stmVersion);

        Result<DateTime> stmRevisionResult = await client.GetNRFRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        DateTime stmRevision = stmRevisionResult ? stmRevisionResult.Value : default;
        device.UpdateSTMRevision(stmRevision);

        if (flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
        {
            Result<string> serialNumberResult = await client.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDeviceSerialNumber(serialNumberResult ? serialNumberResult.Value : "n/a");
        }

        if (flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
        {
            Result<string> manufactoryInfoResult = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            string manufactoryInfo = manufactoryInfoResult ? manufactoryInfoResult.Value : "n/a";
            device.UpdateManufactoryInfo(manufactoryInfo);
        }

        device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
        // Without DisconnectAfterLoad the session is left open after a successful discovery.
        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
        {
            _ = await client.DisconnectAsync().FreeContext();
        }

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");
        // The discover value converts implicitly to the Result the method returns.
        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
    }
}
