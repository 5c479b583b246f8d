/*
 * Discovers a device through its STM side: a session asks whether the STM is in bootloader, a
 * state change is published, and the device is then either accepted at once when in bootloader or
 * has the details chosen by the reload flags read. Failed detail reads fall back to a default
 * date, the invalid version, an empty descriptor name or "n/a". The session is disconnected only
 * when DisconnectAfterLoad is set.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
/// Represents an device discovery routine that operates exclusively on STM
/// </summary>
internal class STMOnlyDeviceDiscoverer : IDeviceDiscoverer
{
    private static readonly CommandArguments DefaultCommandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1.0)
        }
    };

    private readonly MediatorService mediator;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes new instance of <see cref="STMOnlyDeviceDiscoverer"/>
    /// </summary>
    public STMOnlyDeviceDiscoverer(MediatorService mediator, ILogger logger)
    {
        this.mediator = mediator;
        this.logger = logger;
    }

    /// <inheritdoc />
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken)
    {
        // Cancellation is checked only at entry; after that the token is passed to each command.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("Discovery operation has been cancelled", cancellationToken);
        }

        if (device == null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));
        }

        IglaSession client = new(device, logger);
        Result<SystemInfoStatus> bootloaderModeResult = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        // When the state query fails the bootloader flag is left as it was, so the check below
        // uses the value from any earlier discovery.
        if (bootloaderModeResult)
        {
            bool bootloaderMode = bootloaderModeResult.Value == SystemInfoStatus.Bootloader;
            device.UpdateBootloaderMode(bootloaderMode);
            if (bootloaderMode)
            {
                // In bootloader the firmware details and descriptor name are reset and the status
                // is set to success here, since the reads below are skipped.
                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
            }
        }

        // The notification goes out before any version, descriptor or serial data is read.
        await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Bootloader");
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        // Revision and version are read only when StmFirmware is requested; otherwise those
        // properties keep their earlier values.
        if (flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
        {
            Result<DateTime> revisionResult = await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMRevision(revisionResult ? revisionResult.Value : default);

            Result<FirmwareNumericVersion> versionResult = await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMVersion(versionResult ? versionResult.Value : FirmwareNumericVersion.InvalidVersion);
        }

        // An unreadable descriptor name becomes an empty string, while serial number and
        // manufactory info below fall back to "n/a".
        if (flags.HasFlagFast(DeviceReloadFlags.Descriptor))
        {
            Result<string> descriptorResult = await client.GetDescriptorNameAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDescriptorName(descriptorResult ? descriptorResult.Value : string.Empty);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
        {
            Result<string> serialNumberResult = await client.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDeviceSerialNumber(serialNumberResult ? serialNumberResult.Value : "n/a");
        }

        if (flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
        {
            Result<string> manufactoryInfoResult = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateManufactoryInfo(manufactoryInfoResult ? manufactoryInfoResult.Value : "n/a");
        }

        // Success is set even when some detail reads failed, since each failure only stores its
        // fallback value.
        device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.Success);
        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
        {
            _ = await client.DisconnectAsync().FreeContext();
        }

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");
        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
    }
}
