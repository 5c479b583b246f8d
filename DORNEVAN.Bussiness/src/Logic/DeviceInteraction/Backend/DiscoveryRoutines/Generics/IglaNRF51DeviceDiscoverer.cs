using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using IglaLib;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
///     Represents the device discoverer for the pre-IGLA Silver family of the device
/// </summary>
/// <param name="mediator">
///     The mediator service instance for publishing notification
/// </param>
/// <param name="environmentService">
///     The environment service instance to get actual software version that has
///     been sent to the device to distinguish what command set is allowed for use
/// </param>
/// <param name="logger">
///     The logger instance
/// </param>
internal sealed class IglaNRF51DeviceDiscoverer(MediatorService mediator,
                                                IEnvironmentService environmentService,
                                                ILogger logger) : IDeviceDiscoverer
{
    /// <summary>
    ///     The device discovery routine specialized for pre-IGLA Silver family
    /// </summary>
    /// <param name="device">
    ///     The discovering device instance
    /// </param>
    /// <param name="flags">
    ///     The discovery operation settings bitmask
    /// </param>
    /// <param name="cancellationToken">
    ///     The cancellation token to externally cancel current operation
    /// </param>
    /// <returns>
    ///     The operation result of discovering task with the dispatcher status update inside
    /// </returns>
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device,
                                                                                             DeviceReloadFlags flags,
                                                                                             CancellationToken cancellationToken)
    {
        // Catching cancellation request here
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("IGLA Silver family discovery operation has been cancelled", cancellationToken);
        // The device is checked only after the cancellation check, so a cancelled call returns
        // Cancelled even when the device is null.
        if (device is null) return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));

        // Every command below goes through this one session. Only the DisconnectAfterLoad path
        // closes it.
        IglaSession client = new(device, logger);
        // The protocol version is negotiated first, using the application's own version. The
        // device replies with the minimum version it supports.
        var response = await client.SetProtocolVersionAsync(CommandArguments<VersionInfo>.CreateDefault(environmentService.Version), cancellationToken).ConfigureAwait(false);
        if (response) // Setting and min supported version setting for NRF51 here
        {
            var value = response.Value;
            // An invalid numeric version is stored as FirmwareNumericVersion.InvalidVersion and is
            // not converted.
            device.UpdateMinSupportedVersion(value != NumericVersion.Invalid ? FirmwareNumericVersion.FromNumericVersion(value) : FirmwareNumericVersion.InvalidVersion);
        }
        else
        {
            // A failed negotiation still overwrites the minimum supported version, so a stale
            // value from an earlier pass cannot remain.
            device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
        }

        var nrfVersion = await client.GetNRFVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        if (nrfVersion) // Set NRF version property if get success
        {
            device.UpdateNRFVersion(nrfVersion ? nrfVersion.Value : FirmwareNumericVersion.InvalidVersion);

            // The NRF revision is requested only for NRF versions that support it. Otherwise the
            // stored revision keeps its previous value.
            if (NRFFirmwareFeatures.IsNRFRevisionSupported(nrfVersion.Value))
            {
                var nrfRevision = await client.GetNRFRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
                device.UpdateNRFRevision(nrfRevision ? nrfRevision.Value : default);
            }
        }

        // The STM state decides whether the flag-gated reads below can run. If this read fails,
        // the bootloader flag is not updated and keeps its previous value.
        var stmState = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken).ConfigureAwait(false);
        if (stmState)
        {
            var bootloadMode = stmState.Value == Protocol.SystemInfoStatus.Bootloader;
            device.UpdateBootloaderMode(bootloadMode);

            if (bootloadMode)
            {
                // In bootloader mode the STM revision, STM version and descriptor are reset.
                // Values from an earlier discovery therefore do not outlive the switch to
                // bootloader.
                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                device.UpdateDeviceStatus(DeviceStatusDesc.Success);
            }
        }

        // CancellationToken.None is passed so the state change is always announced, even if the
        // discovery token is cancelled by now.
        await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), CancellationToken.None);

        // This reads the stored property, not the local result. A failed STM state read therefore
        // falls back to whatever bootloader flag the device already had.
        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Bootloader");
            // The bootloader path returns Accepted without running any flag-gated read and without
            // disconnecting, even when DisconnectAfterLoad is set.
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        // Each flag-gated read is independent. A failed read stores a placeholder (default,
        // InvalidVersion, empty string or "n/a") and does not abort discovery.
        if (flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
        {
            var stmRevision = await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMRevision(stmRevision ? stmRevision.Value : default);

            var stmVersion = await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMVersion(stmVersion ? stmVersion.Value : FirmwareNumericVersion.InvalidVersion);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.Descriptor))
        {
            var descriptorName = await client.GetDescriptorNameAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDescriptorName(descriptorName ? descriptorName.Value : string.Empty);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
        {
            var serialNumber = await client.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDeviceSerialNumber(serialNumber ? serialNumber.Value : "n/a");
        }

        if (flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
        {
            var manufactoryInfo = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateManufactoryInfo(manufactoryInfo ? manufactoryInfo.Value : "n/a");
        }

        // Success is set even when some of the optional reads above failed.
        device.UpdateDeviceStatus(DeviceStatusDesc.Success);

        // The session is closed only on request. Otherwise no disconnect is issued here.
        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad)) await client.DisconnectAsync().FreeContext();

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Ready");
        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
    }

    /// <summary>
    ///     The default command parameters
    /// </summary>
    private static readonly CommandArguments DefaultCommandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1)
        }
    };
}
