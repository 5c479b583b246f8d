/*
 * Exposes what a device advertises: its local name, whether it is in DFU mode, and its device
 * type, which is null when unknown.
 */
namespace DORNEVAN.Transport;

using Author.GlobalConf;

public interface IAdvertisingDataService
{
    string LocalName { get; }
    bool IsDFU { get; }
    DEVICE? DeviceType { get; }
}
