// Stand-in for the Bluegiga BLED112 dongle (USB VID 2458 PID 0001) with the car-security device in its
// radio range: a pseudo-terminal whose far end the program opens as the dongle's serial port. It answers
// the BGAPI commands the program sends (packets [type, length, class, id, payload], fields little-endian;
// type 00 command/response, 80 event): scanning (set scan parameters, discover, end procedure) with an
// advert (ADV_IND: the name) and a scan response (SCAN_RSP: manufacturer data FF FF 00 <device type>) of
// the device at its signal, connect, disconnect and the GATT client procedures on the device's table
// (BleFront.Gatt.cs). The device's UIMP frames travel byte-stuffed as on USB, `00 | stuff(frame) | 00`:
// written by the program to the UART RX characteristic, notified back on TX in 20-byte pieces. Switched
// to its bootloader (buttonless DFU or NRF mode BOOT_BLE), the device leaves the link and advertises at
// its address + 1 as a secure DFU target (BleFront.Dfu.cs) until a firmware is uploaded and executed.
using Author.GlobalConf;
using StandIns.Serial;

namespace StandIns.Device;

public sealed partial class BleFront : IDisposable
{
    public const ushort Vid = 0x2458, Pid = 0x0001;
    private const byte Connection = 0;
    private const ushort RemoteUserTerminated = 0x0213;
    private static readonly TimeSpan AdvertisingInterval = TimeSpan.FromMilliseconds(200);
    /// <summary>How long a device switched to its bootloader waits for the program to close the link.</summary>
    private static readonly TimeSpan RebootDelay = TimeSpan.FromSeconds(1);

    private readonly PseudoTerminal pty = new();
    private readonly Thread reader;
    private readonly Timer advertiser;
    private readonly object gate = new();
    private volatile bool disposed;
    private bool scanning;
    private bool rebootPending;
    /// <summary>The GATT table of the peer the dongle is connected to; null while not connected.</summary>
    private Gatt? link;

    public SimulatedDevice Device { get; }

    /// <summary>The device's address as the dongle reports it (6 bytes, least significant first).</summary>
    public byte[] Address { get; }

    /// <summary>The address the bootloader advertises at: the device's address + 1.</summary>
    public byte[] BootloaderAddress { get; }

    /// <summary>True while the program is connected to the device (or to its bootloader).</summary>
    public bool Connected
    {
        get { lock (gate) return link is not null; }
    }

    /// <summary>True while the dongle scans (between gap discover and gap end procedure).</summary>
    public bool Scanning
    {
        get { lock (gate) return scanning; }
    }

    /// <summary>True while the device runs its secure DFU bootloader.</summary>
    public bool InBootloader { get; private set; }

    /// <summary>False: the device switched to its bootloader never advertises it (true by default).</summary>
    public bool BootloaderAdvertises { get; set; } = true;

    public BleFront(SimulatedDevice device, byte[]? address = null)
    {
        Device = device;
        Address = address ?? [0x31, 0x42, 0x53, 0x64, 0x75, 0xC6];
        var next = BitConverter.GetBytes(BitConverter.ToUInt64([.. Address, 0, 0]) + 1);
        BootloaderAddress = next[..6];
        application = ApplicationTable();
        bootloader = BootloaderTable();
        device.TagChanged += OnTagChanged;
        advertiser = new Timer(_ => Advertise(), null, AdvertisingInterval, AdvertisingInterval);
        reader = new Thread(ReadLoop) { IsBackground = true, Name = "dongle " + pty.PortName };
        reader.Start();
    }

    public string PortName => pty.PortName;

    /// <summary>This port's entry in the serial port setting (DORNEVAN_SERIAL_PORTS).</summary>
    public string SettingEntry => pty.SettingEntry(Vid, Pid, "Low Energy Dongle");

    private void ReadLoop()
    {
        while (!disposed)
        {
            try
            {
                var header = pty.Read(4, TimeSpan.FromMilliseconds(200));
                var payload = pty.Read((header[0] & 0x07) << 8 | header[1], TimeSpan.FromSeconds(1));
                lock (gate) Command(header[2], header[3], payload);
            }
            catch (TimeoutException)
            {
            }
        }
    }

    private void Command(byte cls, byte id, byte[] p)
    {
        switch (cls, id)
        {
            case (0x06, 0x07): // gap set scan parameters
                Respond(cls, id, 0, 0);
                break;
            case (0x06, 0x02): // gap discover
                Respond(cls, id, 0, 0);
                scanning = true;
                Advertise();
                break;
            case (0x06, 0x04): // gap end procedure
                Respond(cls, id, 0, 0);
                scanning = false;
                break;
            case (0x06, 0x03): // gap connect direct [address 6][type][interval min, max][timeout][latency]
                Connect(p[..6]);
                break;
            case (0x03, 0x00): // connection disconnect [connection]
                if (link is null)
                {
                    Respond(cls, id, p[0], 0x86, 0x01); // not connected
                    break;
                }

                Respond(cls, id, Connection, 0, 0);
                Drop(0);
                break;
            case (0x04, 0x01): // attclient read by group type [connection][start][end][uuid]
                Respond(cls, id, Connection, 0, 0);
                ReadGroups(U16(p, 1), U16(p, 3));
                break;
            case (0x04, 0x03): // attclient find information [connection][start][end]
                Respond(cls, id, Connection, 0, 0);
                FindInformation(U16(p, 1), U16(p, 3));
                break;
            case (0x04, 0x04): // attclient read by handle [connection][handle]
                Respond(cls, id, Connection, 0, 0);
                Read(U16(p, 1));
                break;
            case (0x04, 0x05): // attclient attribute write [connection][handle][value]
            case (0x04, 0x06): // attclient write command [connection][handle][value]
                Respond(cls, id, Connection, 0, 0);
                Write(U16(p, 1), p[4..(4 + p[3])], withResponse: id == 0x05);
                break;
        }
    }

    /// <summary>While the dongle scans, the device (or its bootloader) advertises unless it is connected.</summary>
    private void Advertise()
    {
        lock (gate)
        {
            if (!scanning || link is not null || disposed || InBootloader && !BootloaderAdvertises) return;
            var type = (byte)Device.Type;
            if (InBootloader)
            {
                Report(0, BootloaderAddress, [.. AdText(0x09, "DfuTarg"), 3, 0x03, 0x59, 0xFE]);
                Report(4, BootloaderAddress, [5, 0xFF, 0xFF, 0xFF, 0x00, type]);
            }
            else
            {
                Report(0, Address, AdText(0x09, Device.AdvertisedName));
                Report(4, Address, [5, 0xFF, 0xFF, 0xFF, 0x00, type]);
            }
        }
    }

    /// <summary>Event gap scan response: [rssi][packet type][sender 6][address type][bond][data].</summary>
    private void Report(byte packetType, byte[] sender, byte[] data) =>
        Event(0x06, 0x00, [(byte)Device.Rssi, packetType, .. sender, 0, 0xFF, (byte)data.Length, .. data]);

    private static byte[] AdText(byte adType, string text) => [(byte)(text.Length + 1), adType, .. System.Text.Encoding.ASCII.GetBytes(text)];

    private void Connect(byte[] address)
    {
        var target = InBootloader ? BootloaderAddress : Address;
        Respond(0x06, 0x03, 0, 0, Connection);
        // Another address is not in range: the dongle keeps trying and the program times out.
        if (link is not null || !address.AsSpan().SequenceEqual(target)) return;

        link = InBootloader ? bootloader : application;
        link.ClearConfigurations();
        // Connection status: connected and completed (flags 05), interval 6, timeout 400, latency 0.
        Event(0x03, 0x00, [Connection, 0x05, .. target, 0, .. U16(6), .. U16(400), .. U16(0), 0xFF]);
    }

    /// <summary>The link ends; a device switched to its bootloader restarts into it, a bootloader that
    /// executed a firmware restarts into the application.</summary>
    private void Drop(ushort reason)
    {
        Event(0x03, 0x04, [Connection, .. U16(reason)]);
        var was = link;
        link = null;
        if (was == application && rebootPending)
        {
            rebootPending = false;
            InBootloader = true;
            ResetDfu();
        }
        else if (was == bootloader && Device.Dfu.Firmware.Length > 0)
        {
            InBootloader = false;
            Device.NrfMode = CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_NORMAL;
        }
    }

    /// <summary>The device restarts into its bootloader once the link is closed, by the program or after a moment by itself.</summary>
    private void RebootToBootloader()
    {
        rebootPending = true;
        _ = Task.Delay(RebootDelay).ContinueWith(_ =>
        {
            lock (gate)
            {
                if (rebootPending && link == application && !disposed) Drop(RemoteUserTerminated);
            }
        });
    }

    private void Respond(byte cls, byte id, params byte[] payload) => Send(0x00, cls, id, payload);

    private void Event(byte cls, byte id, params byte[] payload) => Send(0x80, cls, id, payload);

    private void Send(byte type, byte cls, byte id, byte[] payload) =>
        pty.Write([(byte)(type | payload.Length >> 8), (byte)payload.Length, cls, id, .. payload]);

    private static ushort U16(byte[] data, int at) => (ushort)(data[at] | data[at + 1] << 8);

    private static byte[] U16(int value) => [(byte)value, (byte)(value >> 8)];

    private static byte[] U32(uint value) => BitConverter.GetBytes(value);

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        Device.TagChanged -= OnTagChanged;
        advertiser.Dispose();
        reader.Join();
        lock (gate) pty.Dispose();
    }
}
