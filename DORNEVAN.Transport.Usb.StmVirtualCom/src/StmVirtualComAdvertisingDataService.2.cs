/*
 * Supplies advertising data for virtual COM devices, whose local name is always empty.
 */
namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal class StmVirtualComAdvertisingDataService : IAdvertisingDataService
{
    public string LocalName => string.Empty;
}
