// Stand-in for the car-security device's USB link (the STM virtual COM port, VID 0483 PID 5740): a
// pseudo-terminal whose far end the program opens as its serial port. Frames travel byte-stuffed
// between zero bytes, `00 | stuff(frame) | 00`, with no length or CRC; each request frame is
// handed to the simulated device and its replies are sent back the same way.
using DORNEVAN.Driver.ComPort;
using StandIns.Serial;

namespace StandIns.Device;

public sealed class UsbFront : IDisposable
{
    public const ushort Vid = 0x0483, Pid = 0x5740;

    private readonly PseudoTerminal pty = new();
    private readonly Thread reader;
    private readonly string description;
    private volatile bool disposed;

    public SimulatedDevice Device { get; }

    public UsbFront(SimulatedDevice device, string description = "STM32 Virtual ComPort")
    {
        Device = device;
        this.description = description;
        reader = new Thread(ReadLoop) { IsBackground = true, Name = "device usb " + pty.PortName };
        reader.Start();
    }

    public string PortName => pty.PortName;

    /// <summary>This port's entry in the serial port setting (<see cref="PortsEnumerator.SerialPortsVariable"/>).</summary>
    public string SettingEntry => pty.SettingEntry(Vid, Pid, description);

    private void ReadLoop()
    {
        var frame = new List<byte>();
        while (!disposed)
        {
            byte b;
            try
            {
                b = pty.Read(1, TimeSpan.FromMilliseconds(200))[0];
            }
            catch (TimeoutException)
            {
                continue;
            }

            if (b != 0)
            {
                frame.Add(b);
                continue;
            }

            if (frame.Count == 0) continue;
            foreach (var reply in Device.Answer(CuckooStuffing.Unstuff(frame.ToArray())))
                pty.Write([0, .. CuckooStuffing.Stuff(reply), 0]);
            frame.Clear();
        }
    }

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        reader.Join();
        pty.Dispose();
    }
}
