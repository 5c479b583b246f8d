/*
 * Finds serial ports that have one fixed USB vendor and product ID pair, and turns a port into an
 * address. The address is the ASCII bytes of the port name, so a port named COM3 gives a four-byte
 * PhysicalAddress, and the same name always gives the same address.
 */
using DORNEVAN.Driver.ComPort;
using System.Net.NetworkInformation;
using System.Text;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal static class StmVirtualComHelper
{
    const ushort vid = 0x0483;
    const ushort pid = 0x5740;

    public static IEnumerable<SerialPortInfo> GetAvailableComPortsAsync()
        => PortsEnumerator.GetAllSerialPortsAsync(vid, pid);

    public static PhysicalAddress ToPhysicalAddress(this SerialPortInfo self)
    {
        if(self is null)
            throw new ArgumentNullException(nameof(self));

        var bytes = Encoding.ASCII.GetBytes(self.Name);
        return new PhysicalAddress(bytes);
    }
}
