/*
 * Extension methods that map BGLib disconnect reason codes and requested data kinds onto the
 * transport's own enums, each with a fallback for values not listed.
 */
using Bluegiga.BLE.Events.Connection;
using DORNEVAN.Transport.Extensions;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// класс для конвертации значений перечислений
/// </summary>
static class BledConverters {

    /// <summary>
    /// преобразование причины отключения устройства в понятный вид
    /// </summary>
    public static DeviceDisconnectReason ConvertBleDisconnectReason(this DisconnectedEventArgs ev) {
        // Only the four listed codes get their own results; any other code, including unknown
        // ones, is reported as DisconnectedByHost.
        switch (ev.reason) {
            case 390: return DeviceDisconnectReason.NotConnected;
            case 520: return DeviceDisconnectReason.ConnectionTimeout;
            case 776: return DeviceDisconnectReason.UnspecifiedReason;
            case 385: return DeviceDisconnectReason.DeviceWrongState;
            default: return DeviceDisconnectReason.DisconnectedByHost;
        }
    }

    /// <summary>
    /// преобразование типа запрашиваемых данных к типу характеристики
    /// </summary>
    public static CharacteristicType ConvertDataServiceType(this DataServiceType dataServiceType) {
        switch (dataServiceType) {
            case DataServiceType.SoftRevision: return CharacteristicType.SoftRevision;
            case DataServiceType.SoftVersion: return CharacteristicType.SoftVersion;
            case DataServiceType.SerialNumber: return CharacteristicType.SerialNumber;
            // Any kind of data other than the three listed maps to CharacteristicType.Unknown.
            default: return CharacteristicType.Unknown;
        }
    }
}
