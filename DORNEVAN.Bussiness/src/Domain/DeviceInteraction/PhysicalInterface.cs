/*
 * Physical links a device can use: Bluetooth, USB or CAN bus.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public enum PhysicalInterface
    {
        Bluetooth,
        Usb,
        CanBus,
    }
}
