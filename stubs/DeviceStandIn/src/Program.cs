// Stand-in for the car-security device, as a console program: `usb` opens the USB front on a
// pseudo-terminal (`ble`: the BLE dongle front, with an IGLA-X advertising as "Igla-X"; `can`: the CAN
// programmer adapter front, its bus at 500 kbit/s), prints the serial port setting the program reads off
// Windows, and serves the simulated device until it is stopped (Ctrl+C or SIGTERM).
using System.Runtime.InteropServices;
using DORNEVAN.Driver.ComPort;
using StandIns.Device;

if (args is not ["usb" or "ble" or "can"])
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/DeviceStandIn -- usb|ble|can");
    return 2;
}

using var stop = new ManualResetEventSlim();
using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); });
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
using var usb = args is ["usb"] ? new UsbFront(new SimulatedDevice()) : null;
using var ble = args is ["ble"] ? new BleFront(new SimulatedDevice { Type = Author.GlobalConf.DEVICE_TYPE.IGLA_X }) : null;
using var can = args is ["can"] ? new CanFront(new SimulatedDevice()) : null;
Console.WriteLine($"{PortsEnumerator.SerialPortsVariable}=\"{usb?.SettingEntry ?? ble?.SettingEntry ?? can!.SettingEntry}\"");
stop.Wait();
return 0;
