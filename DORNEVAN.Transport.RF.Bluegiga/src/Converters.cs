/*
 * Maps Bluegiga BLE values onto the wrapper library's enums, namely a disconnect event's numeric
 * reason and a data service type, each through a switch with a fallback.
 */
using Author.HighLevelWrappers.Bluetooth;
using Bluegiga.BLE.Events.Connection;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;
using DORNEVAN.Transport.Extensions;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class Converters
{
  /// <summary>
  /// Only four reason codes get specific types, and any other code, zero included, is reported as
  /// DisconnectedByHost.
  /// </summary>
  public static DisconnectReasonType ConvertBleDisconnectReason(DisconnectedEventArgs ev) => ev.reason switch
  {
    0x186 => DisconnectReasonType.NotConnected,
    0x208 => DisconnectReasonType.ConnectionTimeout,
    0x308 => DisconnectReasonType.UnspecifiedReason,
    0x181 => DisconnectReasonType.DeviceWrongState,
    _ => DisconnectReasonType.DisconnectedByHost,
  };

  /// <summary>
  /// Unlisted service types become Unknown instead of throwing.
  /// </summary>
  public static CharacteristicType ConvertDataServiceType(DataServiceType dataServiceType) => dataServiceType switch
  {
    DataServiceType.SoftRevision => CharacteristicType.SoftRevision,
    DataServiceType.SoftVersion => CharacteristicType.SoftVersion,
    DataServiceType.SerialNumber => CharacteristicType.SerialNumber,
    _ => CharacteristicType.Unknown
  };
}
