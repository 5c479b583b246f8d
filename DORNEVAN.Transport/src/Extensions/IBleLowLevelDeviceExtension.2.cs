/*
 * Exposes a BLE device's advertising data and its RF address.
 */
using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Transport.Extensions;

public interface IBleLowLevelDeviceExtension 
{
    IAdvertisingDataService AdvertisingData { get; }
    RFDeviceAddress Address { get; }
}
