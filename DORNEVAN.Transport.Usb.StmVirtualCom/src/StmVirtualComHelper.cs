/*
 * Finds serial ports that match one fixed vendor and product id pair, and turns a port's name into
 * the address that identifies its device.
 */
using DORNEVAN.Driver.ComPort;
using System.Net.NetworkInformation;
using System.Text;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal static class StmVirtualComHelper
{
    private const ushort vid = 0x0483;
    private const ushort pid = 0x5740;

    internal static IEnumerable<SerialPortInfo> GetAvailableComPortsAsync() =>
        PortsEnumerator.GetAllSerialPorts(vid, pid);

    internal static PhysicalAddress ToPhysicalAddress(SerialPortInfo self)
    {
        ArgumentNullException.ThrowIfNull(self);
        // The address is the port name in ASCII, so COM3 gives a four-byte address.
        return new PhysicalAddress(Encoding.ASCII.GetBytes(self.Name));
    }
}
