/*
 * Supplies fixed advertising data: an empty local name, no DFU mode and no device type.
 */
using Author.GlobalConf;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal sealed class StmVirtualComAdvertisingDataService : IAdvertisingDataService
{
    public string LocalName => String.Empty;

    public bool IsDFU => false;

    public DEVICE? DeviceType => null;
}
