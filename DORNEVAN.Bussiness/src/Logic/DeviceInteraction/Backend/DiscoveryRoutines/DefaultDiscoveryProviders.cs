using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Specialized;
using DORNEVAN.Mediator;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines;

/// <summary>
/// A wireless device is named from its advertising data; a wired one (USB, CAN) is asked for its
/// device type.
/// </summary>
internal sealed class DefaultDeviceNameDiscovererProvider(ILogger logger, IEnvironmentService environmentService) : IDeviceNameDiscovererProvider
{
    private readonly NRFDeviceNameDiscoverer wirelessDiscoverer = new(logger, environmentService);
    private readonly WiredOnlyDeviceNameDiscoverer wiredDiscoverer = new(logger, environmentService);

    public IDeviceNameDiscoverer QueryFromDevice(IglaDevice device)
        => device.LowLevelDevice.IsWirelessDevice() ? wirelessDiscoverer : wiredDiscoverer;
}

/// <summary>
/// Picks the discovery routine of a device type: the specialised TS100 and Pelvitix (BT) ones, the
/// NRF-only and STM-only ones, the NRF52 and NRF51 families, and the universal one for the rest.
/// </summary>
internal sealed class DefaultDeviceDiscoveryProvider(MediatorService mediator, IEnvironmentService environmentService, ILogger logger) : IDeviceDiscovererProvider
{
    private readonly TS100DeviceDiscoverer ts100Discoverer = new(mediator, logger);
    private readonly PelvitixBtDeviceDiscoverer pelvitixBtDiscoverer = new(mediator, logger);
    private readonly NRFOnlyDeviceDiscoverer nrfOnlyDiscoverer = new(mediator, environmentService, logger);
    private readonly STMOnlyDeviceDiscoverer stmOnlyDiscoverer = new(mediator, logger);
    private readonly IglaNRF52DeviceDiscoverer nrf52Discoverer = new(mediator, environmentService, logger);
    private readonly IglaNRF51DeviceDiscoverer nrf51Discoverer = new(mediator, environmentService, logger);
    private readonly FallbackDeviceDiscoverer fallbackDiscoverer = new(mediator, environmentService, logger);

    public IDeviceDiscoverer QueryFromDeviceType(DEVICE device)
    {
        var deviceType = new DeviceTypeIdentity(device);
        if (device == DEVICE.TS100) return ts100Discoverer;
        if (deviceType.IsPelvitixLegacyFamilyDecriptor()) return pelvitixBtDiscoverer;
        if (deviceType.IsDeviceNRFOnly()) return nrfOnlyDiscoverer;
        if (deviceType.IsDeviceWithoutNRF()) return stmOnlyDiscoverer;
        if (deviceType.IsNRF52Device()) return nrf52Discoverer;
        if (deviceType.IsIgla100NRF51FamilyDevice()) return nrf51Discoverer;
        return fallbackDiscoverer;
    }
}
