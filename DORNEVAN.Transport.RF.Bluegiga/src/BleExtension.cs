/*
 * Translates Bluegiga connection-layer values into this transport's own enums, so code outside
 * this adapter handles disconnect reasons and characteristic kinds without the vendor types.
 */
using DORNEVAN.Transport.Extensions;
using Bluegiga.BLE.Events.Connection;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class BleExtension
{
    /// <summary>
    /// Only four reason codes get their own value; every other code, zero included, is reported as
    /// DisconnectedByHost.
    /// </summary>
    public static BleDisconnectReason ConvertBleDisconnectReason(DisconnectedEventArgs ev) =>
        ev.reason switch
        {
            0x0186 => BleDisconnectReason.NotConnected,
            0x0208 => BleDisconnectReason.ConnectionTimeout,
            0x0308 => BleDisconnectReason.UnspecifiedReason,
            0x0181 => BleDisconnectReason.DeviceWrongState,
            _ => BleDisconnectReason.DisconnectedByHost,
        };

    /// <summary>
    /// Any kind other than the three listed comes back as Unknown.
    /// </summary>
    public static CharacteristicType ConvertDataServiceType(DataServiceType dataServiceType) =>
        dataServiceType switch
        {
            DataServiceType.SoftRevision => CharacteristicType.SoftRevision,
            DataServiceType.SoftVersion => CharacteristicType.SoftVersion,
            DataServiceType.SerialNumber => CharacteristicType.SerialNumber,
            _ => CharacteristicType.Unknown,
        };
}
