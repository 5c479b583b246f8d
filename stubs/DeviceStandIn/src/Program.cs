// Stand-in for the car-security device, as a console program: `usb` opens the USB front on a
// pseudo-terminal, prints the serial port setting the program reads off Windows, and serves the
// simulated device until it is stopped (Ctrl+C or SIGTERM).
using System.Runtime.InteropServices;
using DORNEVAN.Driver.ComPort;
using StandIns.Device;

if (args is not ["usb"])
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/DeviceStandIn -- usb");
    return 2;
}

using var stop = new ManualResetEventSlim();
using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); });
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
using var usb = new UsbFront(new SimulatedDevice());
Console.WriteLine($"{PortsEnumerator.SerialPortsVariable}=\"{usb.SettingEntry}\"");
stop.Wait();
return 0;
