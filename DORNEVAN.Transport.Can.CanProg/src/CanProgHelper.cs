/*
 * Lists serial ports matching the fixed vid and pid constants, and derives a PhysicalAddress for a
 * port from the ASCII bytes of its name.
 */
using DORNEVAN.Driver.ComPort;

using System.Net.NetworkInformation;
using System.Text;

namespace DORNEVAN.Transport.Can.CanProg
{
    internal static class CanProgHelper
    {
        const int vid = 0x483;
        const int pid = 0x5740;

        public static IEnumerable<SerialPortInfo> GetAvailableComPortsAsync()
            => PortsEnumerator.GetAllSerialPorts(vid, pid);
        
        public static PhysicalAddress ToPhysicalAddress(SerialPortInfo self)
        {
            ArgumentNullException.ThrowIfNull(self);
            return new(Encoding.ASCII.GetBytes(self.Name));
        }
        
    }
}
