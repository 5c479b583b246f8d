/*
 * Mediator notification published with an interface value and the device manager status now
 * current for it; like the other INotification types it declares no reply type.
 */
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class CurrentDeviceManagerStatusChangeNotification : INotification
{
    public readonly PHY_IFACE Inteface;
    public readonly DeviceManagerStatus CurrentStatus;

    public CurrentDeviceManagerStatusChangeNotification(PHY_IFACE iface, DeviceManagerStatus currentStatus)
    {
        Inteface = iface;
        CurrentStatus = currentStatus;
    }
}
