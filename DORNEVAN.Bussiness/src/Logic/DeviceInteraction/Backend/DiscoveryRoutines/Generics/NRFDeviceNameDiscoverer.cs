/*
 * Derives a device's advertising name and its NRF and descriptor device types from advertising
 * data only, then writes them onto the device. In bootloader state both types come from the
 * advertised type field. Otherwise both are computed from the filtered local name, and
 * non-dual-mode devices also get a name extracted from the raw local name. The NRF type then picks
 * the advertising name through a resolver. If a name or type can't be derived, the method returns
 * NotSupported before any update, so the device is left unchanged.
 */
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Transport;
using IglaLib;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;

internal sealed class NRFDeviceNameDiscoverer(ILogger logger, IEnvironmentService environmentService) : IDeviceNameDiscoverer
{
    public ValueTask<Result> DiscoverAsync(IglaDevice device, CancellationToken cancellationToken)
    {
        // Catching cancellation request here
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled("Device name discovery operation has been cancelled", cancellationToken);

        var lowLevelDevice = device.LowLevelDevice;
        var address = lowLevelDevice.Address.ToString();

        var advertisingData = lowLevelDevice.AdvertisingData;
        // Both types start at 0. In bootloader state they stay 0 when the advertising data carries
        // no type, and the name is then resolved for type 0.
        DEVICE nrfDeviceType = 0, descriptorDeviceType = 0;

        var deviceNameSpan = advertisingData.GetFilteredLocalName();

        // There's no device type byte if the device is located in bootloader mode
        var deviceState = advertisingData.GetDeviceState();
        // Only Bootloader takes this branch. Preupdate and Application states both need a
        // non-empty local name.
        if (deviceState is BootloaderState.Bootloader)
        {
            // Device types are compatible with each other, however, they are different (descriptor and advertising)
            if (advertisingData.DeviceType is { } nrfDeviceTypeImpl)
                descriptorDeviceType = nrfDeviceType = nrfDeviceTypeImpl;
        }
        else
        {
            // Verify if the local name is not empty and guarantee that the descriptor type is fetched from non-empty raw name
            if (deviceNameSpan.IsEmpty)
            {
                logger?.ZeroLogInformation("Discarded device: invalid name [null]");
                logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
                return Result.NotSupported("Unable to get complete local name from NRF to get device type");
            }

            // The same name is computed twice, with false for the NRF type and true for the
            // descriptor type. If either computation fails, the device is discarded.
            nrfDeviceType = DeviceTypeRoutine.computeDeviceType(deviceNameSpan.ToString(), false, out var nrfDeviceTypeSuccess);
            descriptorDeviceType = DeviceTypeRoutine.computeDeviceType(deviceNameSpan.ToString(), true, out var descriptorDeviceTypeSuccess);
            if (!(nrfDeviceTypeSuccess && descriptorDeviceTypeSuccess))
            {
                logger?.ZeroLogInformation("Discarded device: unable to calculate device type");
                logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
                return Result.NotSupported("Unable to covert device name to device type from complete local name");
            }

            // Non dual-mode devices get their device name extracted from the advertising name
            if (!DeviceTypeRoutine.isDualModeNRF52Device(nrfDeviceType))
            {
                // This reads the unfiltered LocalName, not the filtered span. The result replaces
                // the span, which from then on is only logged.
                var advertisingDeviceName = NRFFirmwareFeatures.GetDeviceNameFromAdvertisingName(advertisingData.LocalName);
                if (advertisingDeviceName is null)
                {
                    logger?.ZeroLogInformation("Discarded device: invalid name [{0}]", advertisingData.LocalName);
                    logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE: [{0}]", address);
                    return Result.NotSupported("Unable to get complete local name from NRF to get device type");
                }

                deviceNameSpan = advertisingDeviceName.AsSpan();
            }
        }

        var resolver = AdvertisingNamesResolver.Default;
        // Adds the ProtocolAw bit to the default resolver flags when the environment reports the
        // Aw version, which can change the name chosen below.
        if(environmentService.IsAwVersion()) resolver |= AdvertisingNamesResolver.ProtocolAw;
        var deviceName = DeviceTypeRoutine.AdvertisingName(nrfDeviceType, resolver);
        logger?.ZeroLogDebug("AdvertisingName: [{0}]", deviceNameSpan.ToString()); // deviceNameSpan is the local name of advertising, fetched from LocalName result
        logger?.ZeroLogDebug("DeviceName: [{0}]", deviceName);

        device.UpdateDeviceAdvertisingName(deviceName);

        // Casting one enum to another keeps the numeric value, so each DEVICE value maps to the
        // DeviceTypeIdentity with the same number.
        device.NRFDeviceType = (DeviceTypeIdentity)nrfDeviceType;
        logger?.ZeroLogDebug("NRFDeviceType: [{0}]", device.NRFDeviceType);

        device.DescriptorDeviceType = (DeviceTypeIdentity)descriptorDeviceType;
        logger?.ZeroLogDebug("DescriptorDeviceType: [{0}]", device.DescriptorDeviceType);

        return Result.Ok();
    }
}
