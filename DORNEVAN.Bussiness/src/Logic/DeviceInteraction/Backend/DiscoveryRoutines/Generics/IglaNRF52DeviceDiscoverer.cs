using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DeviceCaps = DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties.DeviceCaps;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using Author.GlobalConf;
using IglaLib;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
///     Represents the device discoverer for the IGLA Silver family of the device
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
internal sealed class IglaNRF52DeviceDiscoverer(MediatorService mediator,
                                                IEnvironmentService environmentService,
                                                ILogger logger) : IDeviceDiscoverer
{
    /// <summary>
    ///     The device discovery routine specialized for IGLA Silver family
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
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("Discovery operation has been cancelled", cancellationToken);
        // The device is checked only after the cancellation check, so a cancelled call returns
        // Cancelled even when the device is null.
        if (device is null) return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));

        // The state comes from advertising data, so it is known before any connection is made.
        var deviceState = device.LowLevelDevice.AdvertisingData.GetDeviceState();
        switch (deviceState)
        {
            // Bootloader and Preupdate return before a session is created, so no command is ever
            // sent to a device in these states.
            case BootloaderState.Bootloader:
            case BootloaderState.Preupdate:
            {
                // If device is locked, then mark it with bootloader flag
                device.UpdateBootloaderMode(true);
                // The firmware-derived fields are reset so stale values from an earlier discovery
                // do not remain while the device is locked.
                device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => NRF Bootloader");
                // CancellationToken.None is passed so the state change is always announced,
                // regardless of cancellation.
                await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), CancellationToken.None);
                return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
            }
        }

        IglaSession client = new(device, logger);

        // Only the Application state negotiates the protocol version. Every other state that
        // reaches this point gets InvalidVersion and also skips the NRF state check below.
        if (deviceState is BootloaderState.Application)
        {
            var response = await client.SetProtocolVersionAsync(CommandArguments<VersionInfo>.CreateDefault(environmentService.Version), cancellationToken).FreeContext();
            if (response) // Setting and min supported version setting for NRF52 here
            {
                var value = response.Value;
                device.UpdateMinSupportedVersion(value != NumericVersion.Invalid ? FirmwareNumericVersion.FromNumericVersion(value) : FirmwareNumericVersion.InvalidVersion);
            }
            else
            {
                device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
            }
        }
        else
        {
            device.UpdateMinSupportedVersion(FirmwareNumericVersion.InvalidVersion);
        }

        if (deviceState is BootloaderState.Application)
        {
            // When STM part is not dead then read the NRF state
            // Just check that we're still in application mode. If not, then kicking off with no connection
            var state = await client.GetNRFStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            // If the NRF state cannot be read, the device is disconnected and reported Zombied
            // with DiscoveryFailure.
            if (!state)
            {
                // Hard device code
                device.UpdateDeviceStatus(DeviceStatusDesc.DiscoveryFailure);
                await client.DisconnectAsync().FreeContext();
                return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Zombied);
            }

            // Only the two application modes continue. Any other NRF mode disconnects and returns
            // Discarded.
            switch (state.Value)
            {
                // Application NRF state: the firmware is already updated from Bootloader state, so device is in application state
                // Application to bootloader NRF state: the device is rebooted from Application to Bootloader state
                case CMD_NRF_ID_MODE.NRF_APPLICATION or CMD_NRF_ID_MODE.NRF_APPLICATION_TO_BOOTLOADER:
                    break;

                default:
                {
                    device.UpdateDeviceStatus(DeviceStatusDesc.DiscoveryFailure);
                    await client.DisconnectAsync().FreeContext();
                    return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Discarded);
                }
            }
        }

        // Unlike NRF51, the version and revision are read with the service-based calls, not with
        // DefaultCommandArguments.
        var nrfVersion = await client.GetNRFVersionFromServiceAsync(cancellationToken).FreeContext();
        if (nrfVersion) // Set NRF version property if get success
        {
            device.UpdateNRFVersion(nrfVersion ? nrfVersion.Value : FirmwareNumericVersion.InvalidVersion);

            if (NRFFirmwareFeatures.IsNRFRevisionSupported(nrfVersion.Value))
            {
                var nrfRevision = await client.GetNRFRevisionFromServiceAsync(cancellationToken).FreeContext();
                device.UpdateNRFRevision(nrfRevision ? nrfRevision.Value : default);
            }
        }

        var stmState = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        if (stmState)
        {
            var bootloadMode = stmState.Value == Protocol.SystemInfoStatus.Bootloader;
            device.UpdateBootloaderMode(bootloadMode);

            if (bootloadMode)
            {
                // The hardware revision is still read while the STM side is in bootloader. All
                // other STM-side fields are reset instead.
                await ReadHardwareRevision().ConfigureAwait(false);

                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                device.UpdateDeviceStatus(DeviceStatusDesc.Success);
            }
        }

        // This is the same unconditional announcement as above, sent before the flag-gated reads
        // start.
        await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), CancellationToken.None);

        // This reads the stored property. If the STM state read failed, the flag set earlier in
        // this method or in a previous discovery decides the outcome.
        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => STM Bootloader");
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
        {
            var stmRevision = await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            var stmRevisionImpl = stmRevision ? stmRevision.Value : default;
            device.UpdateSTMRevision(stmRevisionImpl);
            // The STM version is requested only for revisions later than StmVersionRevision. A
            // failed revision read yields default, which never compares greater, so in that case
            // the stored STM version keeps its previous value.
            if (stmRevisionImpl > StmVersionRevision)
            {
                var stmVersion = await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
                device.UpdateSTMVersion(stmVersion ? stmVersion.Value : FirmwareNumericVersion.InvalidVersion);
            }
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

        // This runs after the STM reads, so the STM version checked inside
        // ReadCapabilityForDescriptionFeature is the one read in this pass when StmFirmware was
        // requested.
        if(device.NRFDeviceType.IsPlatformXDevice())
        {
            await ReadHardwareRevision().ConfigureAwait(false);
            await ReadCapabilityForDescriptionFeature().ConfigureAwait(false);
        }

        // Success is set even when some optional reads failed.
        device.UpdateDeviceStatus(DeviceStatusDesc.Success);

        // The session is closed only on request.
        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad)) await client.DisconnectAsync().FreeContext();

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");
        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);

        // This reads a single byte parameter from the NRF side. It uses the same retry count and
        // timeout as the other commands.
        async ValueTask ReadHardwareRevision()
        {
            var param = new SettingReadRequest<byte>
            {
                Destination = DEST_CODE.DEST_NRF_CODE,
                Parameter = PARAM_ID.PARAM_BOARD_REVISION,
                MaxRetryCount = DefaultCommandArguments.MaxRetryCount,
                Timeout = DefaultCommandArguments.Timeout
            };

            var response = await client.GetParamAsync(param, cancellationToken).ConfigureAwait(false);
            if (!response)
            {
                // A failed read records 0 rather than leaving the previous hardware revision.
                device.UpdateHardwareRevision(0);
                return;
            }

            device.UpdateHardwareRevision(response.Value.Data);
        }

        async ValueTask ReadCapabilityForDescriptionFeature()
        {
            // Apply for the device w/ STM version <= 2.4.27 the descriptor command doesn't supported
            if (!(device.STMVersionProperty.Value >= (2, 5, 0)))
                return;

            var param = new SettingReadRequest<DESC_TYPE>
            {
                Destination = DEST_CODE.DEST_NRF_CODE,
                Parameter = PARAM_ID.PARAM_ENABLE_CUSTOM_DESCRIPTION,
                MaxRetryCount = DefaultCommandArguments.MaxRetryCount,
                Timeout = DefaultCommandArguments.Timeout
            };

            var response = await client.GetParamAsync(param, cancellationToken).ConfigureAwait(false);
            // The capability is added only when the device reports DESC_ENABLED. Nothing here
            // removes it, so it persists across repeated discoveries of the same device.
            if (response && response.Value.Data == DESC_TYPE.DESC_ENABLED)
                device.AddCoreCapability(DeviceCaps.SupportsDescriptionConfig);
        }
    }

    /// <summary>
    ///     The initial revision of STM version
    /// </summary>
    private static readonly DateTime StmVersionRevision = new(2019, 12, 1);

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
