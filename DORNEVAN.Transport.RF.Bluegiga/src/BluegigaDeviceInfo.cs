/*
 * Holds what a scan learned about one device: name, address, optional type, advertising and
 * scan-response payloads, and a Dispatched flag. Its identity rests only on Address.
 */
using Author.GlobalConf;
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaDeviceInfo
{
  public string AdvertisingName { get; set; } = string.Empty;

  public bool ScannableExpected { get; set; }

  public PhysicalAddress Address { get; set; }
  public DEVICE? DeviceType { get; set; }
  public List<AdvertisingData> AdvertisingData { get; } = [];
  public List<AdvertisingData> ScanResponseData { get; } = [];
  public bool Dispatched { get; set; }

  #region Object override methods
  /// <summary>
  /// Static object.Equals compares the addresses, so two instances whose Address is null count as
  /// equal.
  /// </summary>
  public override bool Equals(object? obj) => obj is BluegigaDeviceInfo other && Equals(Address, other.Address);
  public override int GetHashCode() => Address.GetHashCode();
  #endregion
}
