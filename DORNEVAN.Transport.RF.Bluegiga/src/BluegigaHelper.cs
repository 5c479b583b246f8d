using DORNEVAN.Driver.ComPort;
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// методы для управления приемниками BLE
/// </summary>
static class BluegigaHelper {
    private const ushort vid = 0x2458; // Silicon Labs
    private const ushort pid = 0x001;

    /// <summary>
    /// проверка доступных портов
    /// </summary>
    public static IEnumerable<SerialPortInfo> GetAvailableComPorts() => PortsEnumerator.GetAllSerialPorts(vid, pid);

    /// <summary>
    /// перевод в физический адрес
    /// </summary>
    /// <param name="self">байты адреса</param>
    /// <returns>конверированный адрес</returns>
    public static PhysicalAddress ToPhysicalAddress(this byte[] self) {
        if (self == null) {
            throw new ArgumentNullException(nameof(self));
        }

        return new PhysicalAddress(self);
    }
}
