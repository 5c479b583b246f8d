/*
 * Runs discovery for NRF52-based devices and records protocol, NRF, STM and hardware details on
 * the device. If the advertising data marks the radio as DFU, the device is reported as bootloader
 * without opening a session. Otherwise the method negotiates the protocol version and reads the
 * NRF mode. It stops with Zombied when the mode cannot be read, and with Discarded when the mode
 * is neither bootloader nor invalid. It then reads NRF and STM details and switches an NRF in
 * bootloader mode to the invalid mode. After that it publishes a state-change notification and
 * returns early for an STM bootloader. Otherwise it fills in the properties the reload flags
 * select and reads the hardware revision for PlatformX devices. Most failed reads store fallbacks
 * rather than aborting.
 */
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using Author.GlobalConf;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

internal sealed class IglaNRF52DeviceDiscoverer : IDeviceDiscoverer
{
    /// <summary>
    /// Cutoff revision: the STM version command is issued only to firmware whose revision is later
    /// than this value.
    /// </summary>
    private static readonly DateTime StmVersionRevision = new DateTime(2019, 12, 1);

    /// <summary>
    /// Shared retry and timeout settings for the queries below. The local hardware-revision reader
    /// copies its retry count and timeout from here.
    /// </summary>
    private static readonly CommandArguments DefaultCommandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1),
        },
    };
    private readonly IEnvironmentService environmentService;
    private readonly ILogger? logger;
    private readonly MediatorService mediator;

    public IglaNRF52DeviceDiscoverer(MediatorService mediator, IEnvironmentService environmentService, ILogger? logger)
    {
        this.mediator = mediator;
        this.environmentService = environmentService;
        this.logger = logger;
    }

    /// <summary>
    /// Possible outcomes: Cancelled or ArgumentNull results from the guards, Zombied or Discarded
    /// when the NRF mode check fails, and Accepted otherwise.
    /// </summary>
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("Discovery operation has been cancelled", cancellationToken);
        }

        if (device == null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));
        }

        // A radio advertising as DFU is handled from advertising data alone. Every firmware field
        // is reset to its invalid or empty value and listeners are notified, but no session is
        // opened and no command is sent.
        if (device.LowLevelDevice.AdvertisingData.IsDFU)
        {
            device.UpdateBootloaderMode(true);
            device.UpdateMinSupportedVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
            device.UpdateSTMRevision(default);
            device.UpdateSTMVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
            device.UpdateDescriptorName(string.Empty);

            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => NRF Bootloader");

            await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        var client = new IglaSession(device, logger);

        // Protocol negotiation mirrors the NRF51 path. An invalid numeric version or a failed call
        // both store the invalid firmware version.
        var setProtocolVersionResult = await client.SetProtocolVersionAsync(CommandArguments<VersionInfo>.CreateDefault(environmentService.Version), cancellationToken).FreeContext();

        if (setProtocolVersionResult)
        {
            var numericVersion = setProtocolVersionResult.Value;
            device.UpdateMinSupportedVersion(numericVersion != IglaLib.NumericVersion.Invalid ? IglaLib.FirmwareNumericVersion.FromNumericVersion(numericVersion) : IglaLib.FirmwareNumericVersion.InvalidVersion);
        }
        else
        {
            device.UpdateMinSupportedVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
        }

        var nrfStateResult = await client.GetNRFStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();

        // Without a readable NRF mode the device cannot be classified. It is marked
        // DiscoveryFailure, disconnected and returned as Zombied instead of Discarded.
        if (!nrfStateResult)
        {
            device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
            await client.DisconnectAsync().FreeContext();
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Zombied);
        }

        var nrfState = nrfStateResult.Value;

        // Only the bootloader and invalid modes let discovery continue. For example, a successful
        // read returning any other mode marks DiscoveryFailure, disconnects and returns Discarded.
        if (
            !(nrfState == CMD_NRF_ID_MODE.NRF_ID_BOOTLDR || nrfState == CMD_NRF_ID_MODE.NRF_ID_INVALID))
        {
            device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
            await client.DisconnectAsync().FreeContext();
            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Discarded);
        }

        // The NRF revision is requested only when the version read succeeds and that version
        // supports revision queries.
        var nrfVersion = await client.GetNRFVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        if (nrfVersion)
        {
            device.UpdateNRFVersion(nrfVersion ? nrfVersion.Value : IglaLib.FirmwareNumericVersion.InvalidVersion);
            if (IglaLib.NRFFirmwareFeatures.IsNRFRevisionSupported(nrfVersion.Value))
            {
                var nrfRevision = await client.GetNRFRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
                device.UpdateNRFRevision(nrfRevision ? nrfRevision.Value : default);
            }
        }

        var systemInfoStatus = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken).FreeContext();
        if (systemInfoStatus)
        {
            var bootloaderMode = systemInfoStatus.Value == Protocol.SystemInfoStatus.Bootloader;
            device.UpdateBootloaderMode(bootloaderMode);

            // In STM bootloader mode the hardware revision is still read, but the STM revision,
            // version and descriptor are cleared, and status is set to Success.
            if (bootloaderMode)
            {
                await ReloadHardwareRevision()
                    .ConfigureAwait(false);

                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.Success);
            }
        }

        // An NRF left in bootloader mode is told to change to the invalid mode. This happens after
        // the STM queries and before the notification, and its result is discarded.
        if (nrfState == CMD_NRF_ID_MODE.NRF_ID_BOOTLDR)
        {
            _ = await client.ModeChangedAsync(
                CommandArguments<CMD_NRF_ID_MODE>.CreateDefault(CMD_NRF_ID_MODE.NRF_ID_INVALID), cancellationToken).FreeContext();
        }

        await mediator
            .PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

        // The flag is only updated by a successful STM state read above; if that read failed, this
        // method leaves the flag unchanged.
        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => STM Bootloader");

            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
        {
            var revisionResult = await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            var revision = revisionResult ? revisionResult.Value : default;
            device.UpdateSTMRevision(revision);

            // A failed revision read stores the default revision, which is not later than the
            // cutoff, so the STM version is then neither read nor updated.
            if (revision > StmVersionRevision)
            {
                var versionResult = await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
                device.UpdateSTMVersion(versionResult ? versionResult.Value : IglaLib.FirmwareNumericVersion.InvalidVersion);
            }
        }

        if (flags.HasFlagFast(DeviceReloadFlags.Descriptor))
        {
            var descriptorNameResult = await client.GetDescriptorNameAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDescriptorName(descriptorNameResult ? descriptorNameResult.Value : string.Empty);
        }

        if (flags.HasFlagFast(DeviceReloadFlags.SerialNumber))
        {
            var serialNoResult = await client.GetSerialNumberAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateDeviceSerialNumber(serialNoResult ? serialNoResult.Value : "n/a");
        }

        if (flags.HasFlagFast(DeviceReloadFlags.ManufactoryInfo))
        {
            var factoryInfoResult = await client.GetManufactoryInfoAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateManufactoryInfo(factoryInfoResult ? factoryInfoResult.Value : "n/a");
        }

        // PlatformX devices, identified by the NRF device type set during name discovery, also get
        // their hardware revision refreshed.
        if (DeviceTypeIdentityExtensions.IsPlatformXDevice(device.NRFDeviceType))
        {
            await ReloadHardwareRevision()
                .ConfigureAwait(false);
        }

        // Success is recorded even when optional reads fell back to placeholders; the disconnect
        // result below is ignored.
        device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.Success);

        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
        {
            _ = await client.DisconnectAsync().FreeContext();
        }

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);

        // Local helper that reads the one-byte hardware-revision setting through the shared
        // session. It reuses the outer retry count, timeout and cancellation token, and stores 0
        // when the read fails.
        async ValueTask ReloadHardwareRevision()
        {
            var hardwareRevisionReadRequest = new SettingReadRequest<byte>
            {
                Destination = DEST_CODE.SETTING_SAILER,
                Parameter = PARAM_ID.PARAM_HW_REVISION,
                MaxRetryCount = DefaultCommandArguments.MaxRetryCount,
                Timeout = DefaultCommandArguments.Timeout,
            };

            var hardwareRevisionResult = await client.GetParamAsync<byte>(hardwareRevisionReadRequest, cancellationToken).ConfigureAwait(false);

            if (!hardwareRevisionResult)
            {
                device.UpdateHardwareRevision(0);
            }
            else
            {
                device.UpdateHardwareRevision(hardwareRevisionResult.Value.Data);
            }
        }
    }
}
