/*
 * Reads the device identifier parameter from a wired device and uses the returned device type to
 * set the device's advertising name and both of its device type identities. The advertising name
 * is resolved with the NRF_WithoutPrefix and UniqueAppender modes, plus AddPrefix when IsAwVersion
 * returns true. A failed read disconnects the session, marks discovery failure and returns a
 * failed result.
 */
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;

using Author.GlobalConf;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

/// <summary>
/// Represents a device name discovery routine that operates exclusively on WIRED device
/// </summary>
internal sealed class WiredOnlyDeviceNameDiscoverer : IDeviceNameDiscoverer
{
    private static readonly CommandArguments commandArguments = new()
    {
        MaxRetryCount = 3,
        DeviceTimings = new DeviceTimings
        {
            SendTimeout = TimeSpan.FromSeconds(1.0)
        }
    };

    private readonly ILogger logger;
    private readonly IEnvironmentService environmentService;

    /// <summary>
    /// Initializes new instance of <see cref="WiredOnlyDeviceNameDiscoverer"/>
    /// </summary>
    public WiredOnlyDeviceNameDiscoverer(ILogger logger, IEnvironmentService environmentService)
    {
        this.logger = logger;
        this.environmentService = environmentService;
    }

    /// <inheritdoc />
    public async ValueTask<Result> DiscoverAsync(IglaDevice device, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Device name discovery operation has been cancelled", cancellationToken);
        }

        IglaSession iglaProtocolClient = new(device, logger);
        // Only the retry count and the timeout are taken from the shared arguments; the send
        // timeout in their DeviceTimings is not passed on.
        SettingReadRequest<DEVICE> request = new()
        {
            Destination = DEST_CODE.DEST_DEVICE,
            Parameter = PARAM_ID.PARAM_DEVICEID,
            MaxRetryCount = commandArguments.MaxRetryCount,
            Timeout = commandArguments.Timeout
        };
        Result<SettingReadResponse<DEVICE>> responseResult = await iglaProtocolClient.GetParamV2Async<DEVICE>(request, cancellationToken).ConfigureAwait(false);
        if (!responseResult)
        {
            _ = await iglaProtocolClient.DisconnectAsync();
            device.UpdateDeviceStatus(DeviceProperties.DeviceStatusDesc.DiscoveryFailure);
            // The exception converts implicitly to a failed result, as the method returns Result.
            return new NotSupportedException("Unable to read device type from parameter");
        }

        DEVICE deviceType = responseResult.Value.Data;
        AdvertisingNamesResolver mode = AdvertisingNamesResolver.NRF_WithoutPrefix | AdvertisingNamesResolver.UniqueAppender;
        if (environmentService.IsAwVersion())
        {
            mode |= AdvertisingNamesResolver.AddPrefix;
        }

        string advertisingName = IglaLib.DeviceTypeRoutine.AdvertisingName(deviceType, mode);
        device.UpdateDeviceAdvertisingName(advertisingName);
        logger?.ZeroLogDebug("DeviceAdvertisingName: [{0}]", device.DeviceAdvertisingNameProperty.Value);

        // Both identities are built from the same device type, as separate instances.
        device.NRFDeviceType = new DeviceTypeIdentity(deviceType);
        logger?.ZeroLogDebug("NRFDeviceType: [{0}]", device.NRFDeviceType);

        device.DescriptorDeviceType = new DeviceTypeIdentity(deviceType);
        logger?.ZeroLogDebug("DescriptorDeviceType: [{0}]", device.DescriptorDeviceType);

        // On success the session is left connected.
        return Result.Ok();
    }
}
