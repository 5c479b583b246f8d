/*
 * Exposes a BLE device's advertising data and its RF address.
 */
namespace DORNEVAN.Transport.Extensions;

using JALTENIX.Peripheral.BLE;

public interface IBleLowLevelDeviceExtension
{
    IAdvertisingDataService AdvertisingData { get; }
    RFDeviceAddress Address { get; }
}
