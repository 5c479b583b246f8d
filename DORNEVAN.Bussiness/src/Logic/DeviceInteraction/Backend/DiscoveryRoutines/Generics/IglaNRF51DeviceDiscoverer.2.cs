/*
 * Connects to a device, records its protocol, NRF and STM firmware details on the device object,
 * and reports it as accepted. The method negotiates the protocol version, then reads the NRF
 * version and, if that version supports it, the NRF revision, then the STM state. It publishes a
 * state-change notification and returns early when the device is in bootloader mode. Otherwise it
 * reads each optional property that the reload flags select, marks the device successful, and can
 * disconnect. A failed read stores a fallback value rather than aborting, so discovery still
 * returns Accepted once the device is non-null and the token is not yet cancelled.
 */
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

internal sealed class IglaNRF51DeviceDiscoverer : IDeviceDiscoverer
{
    /// <summary>
    /// Retry count and send timeout shared by every query after the protocol-version call, which
    /// builds its own default arguments from the environment version.
    /// </summary>
    private static readonly CommandArguments DefaultCommandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new Domain.DeviceInteraction.DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1),
        },
    };
    private readonly IEnvironmentService environmentService;
    private readonly ILogger? logger;
    private readonly MediatorService mediator;

    public IglaNRF51DeviceDiscoverer(MediatorService mediator, IEnvironmentService environmentService, ILogger? logger)
    {
        this.mediator = mediator;
        this.environmentService = environmentService;
        this.logger = logger;
    }

    /// <summary>
    /// Apart from the two guard clauses, every path returns Accepted: the device result converts
    /// implicitly into a successful Result.
    /// </summary>
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken)
    {
        // Cancellation is checked only here; after this point the token is only passed down to the
        // individual commands.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<DeviceDispatcherDiscover<IglaDevice>>("IGLA Silver family discovery operation has been cancelled", cancellationToken);
        }

        if (device == null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>("Device is not available for discovery operation", nameof(device));
        }

        // One session carries every command below, so each query runs against the same connection
        // in order.
        var client = new IglaSession(device, logger);

        var setProtocolResult = await client.SetProtocolVersionAsync(CommandArguments<VersionInfo>.CreateDefault(environmentService.Version), cancellationToken).ConfigureAwait(false);

        // A result tests true on success. The firmware reports an invalid numeric version with a
        // sentinel, which is stored as the invalid firmware version, the same value a failed call
        // stores.
        if (setProtocolResult)
        {
            var numericVersion = setProtocolResult.Value;
            device.UpdateMinSupportedVersion(numericVersion != IglaLib.NumericVersion.Invalid ? IglaLib.FirmwareNumericVersion.FromNumericVersion(numericVersion) : IglaLib.FirmwareNumericVersion.InvalidVersion);
        }
        else
        {
            device.UpdateMinSupportedVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
        }

        // The NRF revision is requested only after a successful version read, and only if that
        // version supports revision queries. If the version read fails, neither NRF property is
        // updated.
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

        // Only a successful STM state read changes the bootloader flag. In bootloader mode the STM
        // fields are cleared and the status is set to Success, because the application firmware
        // cannot be queried.
        var systemInfoStatus = await client.GetSTMStateAsync(DefaultCommandArguments, cancellationToken).ConfigureAwait(false);
        if (systemInfoStatus)
        {
            var bootloaderMode = systemInfoStatus.Value == Protocol.SystemInfoStatus.Bootloader;
            device.UpdateBootloaderMode(bootloaderMode);

            if (bootloaderMode)
            {
                device.UpdateSTMRevision(default);
                device.UpdateSTMVersion(IglaLib.FirmwareNumericVersion.InvalidVersion);
                device.UpdateDescriptorName(string.Empty);
                device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.Success);
            }
        }

        // Listeners are notified before the bootloader check, so they learn of bootloader devices
        // as well as ready ones.
        await mediator.PublishNotificationAsync(new DeviceStateChangeCommand(device.LowLevelDevice.DeviceType, device), cancellationToken);

        // If the STM state read failed, this method leaves the flag unchanged, and the decision
        // falls back to whatever value the device already held.
        if (device.BootloaderModeProperty.Value)
        {
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Bootloader");

            return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
        }

        // Each flag-gated block below reads one property. On failure it stores a placeholder
        // (default, invalid version, empty string or "n/a") so stale data is overwritten.
        if (flags.HasFlagFast(DeviceReloadFlags.StmFirmware))
        {
            var revisionResult = await client.GetSTMRevisionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMRevision(revisionResult ? revisionResult.Value : default);

            var versionResult = await client.GetSTMVersionAsync(DefaultCommandArguments, cancellationToken).FreeContext();
            device.UpdateSTMVersion(versionResult ? versionResult.Value : IglaLib.FirmwareNumericVersion.InvalidVersion);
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

        // Success is set even when some of the optional reads above fell back to placeholders.
        device.UpdateDeviceStatus(Domain.DeviceInteraction.DeviceProperties.DeviceStatusDesc.Success);

        if (flags.HasFlagFast(DeviceReloadFlags.DisconnectAfterLoad))
        {
            // The disconnect outcome is ignored; discovery is reported as accepted either way.
            _ = await client.DisconnectAsync().FreeContext();
        }

        logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE => Ready");

        return new DeviceDispatcherDiscover<IglaDevice>(device, DeviceDispatcherDiscoverStatus.Accepted);
    }
}
