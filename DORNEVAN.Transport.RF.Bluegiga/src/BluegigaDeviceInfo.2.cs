/*
 * Holds what was learned about one discovered device, with identity taken from its physical
 * address alone.
 */
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaDeviceInfo
{
    public PhysicalAddress Address { get; set; }

    public string AdvertisingName { get; set; } = string.Empty;

    public List<AdvertisingData> Advertising { get; } = new List<AdvertisingData>();

    /// <summary>
    /// Only Address counts, so two records for one device with different names or advertising still
    /// compare equal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is BluegigaDeviceInfo deviceInfo) && Equals(Address, deviceInfo.Address);
    }

    public override int GetHashCode()
    {
        return Address.GetHashCode();
    }
}
