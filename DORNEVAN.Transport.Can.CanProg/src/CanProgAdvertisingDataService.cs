/*
 * Reports fixed advertising data: an empty local name, never DFU, and a null device type.
 */
using Author.GlobalConf;

namespace DORNEVAN.Transport.Can.CanProg
{
    internal sealed class CanProgAdvertisingDataService : IAdvertisingDataService
    {
        public string LocalName => string.Empty;
        public bool IsDFU => false;
        public DEVICE? DeviceType => null;

    }
}
