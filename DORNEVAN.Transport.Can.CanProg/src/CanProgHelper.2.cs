/*
 * Finds serial ports with the CanProg USB vendor and product IDs and turns a port's name into a
 * PhysicalAddress.
 */
using DORNEVAN.Driver.ComPort;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;

namespace DORNEVAN.Transport.Can.CanProg;

internal static class CanProgHelper
{
    private const int vid = 0x0483;
    private const int pid = 0x5740;

    public static IEnumerable<SerialPortInfo> GetAvailableComPortsAsync() => PortsEnumerator.GetAllSerialPortsAsync(vid, pid);

    public static PhysicalAddress ToPhysicalAddress(SerialPortInfo self)
    {
        ArgumentNullException.ThrowIfNull(self);
        // Each character becomes one byte, so "COM3" yields 43-4F-4D-33.
        byte[] bv = Encoding.ASCII.GetBytes(self.Name);
        return new PhysicalAddress(bv);
    }
}
