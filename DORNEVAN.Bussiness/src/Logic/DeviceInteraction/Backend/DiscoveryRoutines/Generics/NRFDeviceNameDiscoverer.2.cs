/*
 * Derives a device's NRF and descriptor device types and its display name from the local name in
 * its advertising data, and stores them on the device. The name is converted twice, once per type
 * variant, and both conversions must succeed. For devices that are not dual-mode NRF52, the name
 * must also parse into a device name. Any failure returns NotSupported and leaves the device
 * untouched. The display name comes from the NRF type plus resolver flags, with the premium flag
 * added for the AW environment version.
 */
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

internal sealed class NRFDeviceNameDiscoverer : IDeviceNameDiscoverer
{
    private readonly IEnvironmentService environmentService;
    private readonly ILogger? logger;

    public NRFDeviceNameDiscoverer(ILogger? logger, IEnvironmentService environmentService)
    {
        this.logger = logger;
        this.environmentService = environmentService;
    }

    /// <summary>
    /// Not async: each branch returns a Result that converts straight into the returned ValueTask.
    /// </summary>
    public ValueTask<Result> DiscoverAsync(IglaDevice device, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Device name discovery operation has been cancelled", cancellationToken);
        }

        var lowLevelDevice = device.LowLevelDevice;
        var address = lowLevelDevice.Address.ToString();
        var advertisingData = lowLevelDevice.AdvertisingData;
        var deviceName = advertisingData.LocalName;

        // A missing or blank local name leaves nothing to compute a type from, so the device is
        // rejected before any conversion.
        if (string.IsNullOrWhiteSpace(deviceName))
        {
            logger?.ZeroLogInformation("Discarded device: invalid name [null]");
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
            return Result.NotSupported("Unable to get complete local name from NRF to get device type");
        }

        // The same name is converted with the flag off and then on; the first gives the NRF type
        // and the second the descriptor type.
        var enhancedDeviceType = IglaLib.DeviceTypeRoutine.computeDeviceType(deviceName, false, out var isEnhancedVersion);
        var descriptorDeviceType = IglaLib.DeviceTypeRoutine.computeDeviceType(deviceName, true, out var isDescriptorVersion);

        if (!isEnhancedVersion || !isDescriptorVersion)
        {
            logger?.ZeroLogInformation("Discarded device: unable to calculate device type");
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
            return Result.NotSupported("Unable to covert device name to device type from complete local name");
        }

        // For devices that are not dual-mode NRF52, the advertised name must parse into a device
        // name. A null result rejects the device, and a parsed name replaces the raw name, which
        // is then used only in the debug log.
        if (!IglaLib.DeviceTypeRoutine.isDualModeNRF52Device(enhancedDeviceType))
        {
            var advertisedName = IglaLib.NRFFirmwareFeatures.GetDeviceNameFromAdvertisingName(advertisingData.LocalName);
            if (advertisedName == null)
            {
                logger?.ZeroLogInformation("Discarded device: invalid name [{0}]", advertisingData.LocalName);
                logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
                return Result.NotSupported("Unable to get complete local name from NRF to get device type");
            }

            deviceName = advertisedName;
        }

        // The resolver flags combine bit by bit. EDR always applies, so in an AW environment the
        // value is EDR OR PREMIUM.
        var params_flag = IglaLib.AdvertisingNamesResolver.EDR;

        if (environmentService.IsAwVersion())
        {
            params_flag |= IglaLib.AdvertisingNamesResolver.PREMIUM;
        }

        var deviceNameAdvertised = IglaLib.DeviceTypeRoutine.AdvertisingName(enhancedDeviceType, params_flag);

        logger?.ZeroLogDebug("AdvertisingName: [{0}]", deviceName);
        logger?.ZeroLogDebug("DeviceName: [{0}]", deviceNameAdvertised);

        // The device is updated only after every check has passed, so a rejected device keeps its
        // earlier name and types.
        device.UpdateDeviceAdvertisingName(deviceNameAdvertised);
        device.NRFDeviceType = (DeviceTypeIdentity)enhancedDeviceType;
        logger?.ZeroLogDebug("NRFDeviceType: [{0}]", device.NRFDeviceType);

        device.DescriptorDeviceType = (DeviceTypeIdentity)descriptorDeviceType;
        logger?.ZeroLogDebug("DescriptorDeviceType: [{0}]", device.DescriptorDeviceType);

        return Result.Ok();
    }
}
