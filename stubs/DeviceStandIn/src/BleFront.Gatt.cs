// Stand-in for the car-security device's GATT server as the BLED112 dongle's client procedures see it
// (BleFront.cs): primary services (declaration 2800) with characteristics (declaration 2803 [properties]
// [value handle][uuid], the value, a client configuration 2902 when it notifies or indicates), UUIDs
// little-endian as on the air. The application's table: Nordic UART (RX 6E400002 written, TX 6E400003
// notified), Device Information 180A (serial number 2A25, firmware revision 2A26, software revision
// 2A28), the maker's services on the base xxxxxxxx-7D38-4EA4-B668-95D688024249 (SLS 6C450002 radio power,
// BLS 6C470002 battery emergency level, TIS 6C460002-6C460005 tag number, RSSI, battery, type) and the
// buttonless DFU 8EC90003 under FE59. The bootloader's table: FE59 with the control point 8EC90001 and
// the packet characteristic 8EC90002.
using System.Text;
using Author.GlobalConf;

namespace StandIns.Device;

public sealed partial class BleFront
{
    private const byte PropRead = 0x02, PropWriteCommand = 0x04, PropWrite = 0x08, PropNotify = 0x10, PropIndicate = 0x20;
    private const int AttMtu = 20;

    private readonly Gatt application, bootloader;
    private readonly List<byte> uart = [];
    private Attribute tx = null!, tisNumber = null!, tisRssi = null!, tisBattery = null!, tisType = null!, buttonless = null!, controlPoint = null!;

    private Gatt ApplicationTable()
    {
        var gatt = new Gatt();
        gatt.Service(Uuid("6E400001-B5A3-F393-E0A9-E50E24DCCA9E"));
        gatt.Characteristic(Uuid("6E400002-B5A3-F393-E0A9-E50E24DCCA9E"), PropWrite | PropWriteCommand, write: Uart);
        tx = gatt.Characteristic(Uuid("6E400003-B5A3-F393-E0A9-E50E24DCCA9E"), PropNotify);

        gatt.Service(Uuid(0x180A));
        gatt.Characteristic(Uuid(0x2A25), PropRead, () => Encoding.ASCII.GetBytes(Device.SerialNumber));
        gatt.Characteristic(Uuid(0x2A26), PropRead, () => Encoding.ASCII.GetBytes($"{Device.NrfVersion.Major}.{Device.NrfVersion.Minor}.{Math.Max(Device.NrfVersion.Build, 0)}"));
        gatt.Characteristic(Uuid(0x2A28), PropRead, () => Encoding.ASCII.GetBytes(Device.NrfRevision.ToString("yy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)));

        gatt.Service(Uuid("6C450001-7D38-4EA4-B668-95D688024249"));
        gatt.Characteristic(Uuid("6C450002-7D38-4EA4-B668-95D688024249"), PropRead | PropWrite, () => [(byte)Device.RadioPower], v => Device.RadioPower = (sbyte)v[0]);
        gatt.Service(Uuid("6C470001-7D38-4EA4-B668-95D688024249"));
        gatt.Characteristic(Uuid("6C470002-7D38-4EA4-B668-95D688024249"), PropRead | PropWrite, () => [Device.BatteryEmergencyLevel], v => Device.BatteryEmergencyLevel = v[0]);
        gatt.Service(Uuid("6C460001-7D38-4EA4-B668-95D688024249"));
        tisNumber = gatt.Characteristic(Uuid("6C460002-7D38-4EA4-B668-95D688024249"), PropRead | PropNotify, () => [Device.Tag.Number]);
        tisRssi = gatt.Characteristic(Uuid("6C460003-7D38-4EA4-B668-95D688024249"), PropRead | PropNotify, () => [(byte)Device.Tag.Rssi]);
        tisBattery = gatt.Characteristic(Uuid("6C460004-7D38-4EA4-B668-95D688024249"), PropRead | PropNotify, () => [Device.Tag.Battery]);
        tisType = gatt.Characteristic(Uuid("6C460005-7D38-4EA4-B668-95D688024249"), PropRead | PropNotify, () => [Device.Tag.TagType]);

        gatt.Service(Uuid(0xFE59));
        buttonless = gatt.Characteristic(Uuid("8EC90003-F315-4F60-9FB8-838830DAEA50"), PropWrite | PropIndicate, write: Buttonless);
        return gatt;
    }

    private Gatt BootloaderTable()
    {
        var gatt = new Gatt();
        gatt.Service(Uuid(0xFE59));
        controlPoint = gatt.Characteristic(Uuid("8EC90001-F315-4F60-9FB8-838830DAEA50"), PropWrite | PropNotify, write: ControlPoint);
        gatt.Characteristic(Uuid("8EC90002-F315-4F60-9FB8-838830DAEA50"), PropWriteCommand, write: Packet);
        return gatt;
    }

    private void ReadGroups(ushort start, ushort end)
    {
        foreach (var (first, last, uuid) in link?.Services ?? [])
            if (first >= start && first <= end)
                Event(0x04, 0x02, [Connection, .. U16(first), .. U16(last), (byte)uuid.Length, .. uuid]);
        Completed(0, 0);
    }

    private void FindInformation(ushort start, ushort end)
    {
        foreach (var attribute in link?.Attributes ?? [])
            if (attribute.Handle >= start && attribute.Handle <= end)
                Event(0x04, 0x04, [Connection, .. U16(attribute.Handle), (byte)attribute.Type.Length, .. attribute.Type]);
        Completed(0, 0);
    }

    private void Read(ushort handle)
    {
        if (link?.Find(handle)?.Read is not { } read)
        {
            Completed(0x0402, handle); // read not permitted
            return;
        }

        var value = read();
        Event(0x04, 0x05, [Connection, .. U16(handle), 0, (byte)value.Length, .. value]);
    }

    /// <summary>A write with response is completed before the written value takes effect (and its notifications go out).</summary>
    private void Write(ushort handle, byte[] value, bool withResponse)
    {
        var attribute = link?.Find(handle);
        if (withResponse) Completed(attribute is null ? (ushort)0x0401 : (ushort)0, handle);
        if (attribute is null) return;
        if (attribute.IsConfiguration) attribute.Enabled = value.Length > 0 ? value[0] : (byte)0;
        else attribute.Written?.Invoke(value);
    }

    /// <summary>Event attclient procedure completed: [connection][result][characteristic handle].</summary>
    private void Completed(ushort result, ushort handle) => Event(0x04, 0x01, [Connection, .. U16(result), .. U16(handle)]);

    /// <summary>A notification (or indication) of a characteristic the program enabled on the current link.</summary>
    private void Notify(Gatt table, Attribute characteristic, byte[] value)
    {
        var configuration = characteristic.Configuration?.Enabled ?? 0;
        if (link != table || configuration == 0) return;
        Event(0x04, 0x05, [Connection, .. U16(characteristic.Handle), (configuration & 1) != 0 ? (byte)1 : (byte)2, (byte)value.Length, .. value]);
    }

    /// <summary>UART RX: stuffed frames between zero bytes; each request's replies go back on TX.</summary>
    private void Uart(byte[] written)
    {
        foreach (var b in written)
        {
            if (b != 0)
            {
                uart.Add(b);
                continue;
            }

            if (uart.Count == 0) continue;
            foreach (var reply in Device.Answer(CuckooStuffing.Unstuff(uart.ToArray())))
                foreach (var piece in ((byte[])[0, .. CuckooStuffing.Stuff(reply), 0]).Chunk(AttMtu))
                    Notify(application, tx, piece);
            uart.Clear();
        }

        if (Device.NrfMode == CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_BOOT_BLE) RebootToBootloader();
    }

    /// <summary>Buttonless DFU: 01 enters the bootloader, answered by the indication 20 01 01.</summary>
    private void Buttonless(byte[] request)
    {
        var known = request is [0x01];
        Notify(application, buttonless, [0x20, request.FirstOrDefault(), known ? (byte)1 : (byte)2]);
        if (known) RebootToBootloader();
    }

    private void OnTagChanged(TagReading reading)
    {
        lock (gate)
        {
            if (disposed) return;
            Notify(application, tisNumber, [reading.Number]);
            Notify(application, tisRssi, [(byte)reading.Rssi]);
            Notify(application, tisBattery, [reading.Battery]);
            Notify(application, tisType, [reading.TagType]);
        }
    }

    /// <summary>A 16-bit UUID, little-endian.</summary>
    private static byte[] Uuid(ushort uuid) => U16(uuid);

    /// <summary>A 128-bit UUID, little-endian (the text reversed byte by byte).</summary>
    private static byte[] Uuid(string uuid) => [.. Convert.FromHexString(uuid.Replace("-", "")).Reverse()];

    private sealed class Attribute(ushort handle, byte[] type)
    {
        public ushort Handle { get; } = handle;
        public byte[] Type { get; } = type;
        public Func<byte[]>? Read { get; init; }
        public Action<byte[]>? Written { get; init; }
        /// <summary>On a value: its client configuration descriptor, if it notifies or indicates.</summary>
        public Attribute? Configuration { get; set; }
        public bool IsConfiguration { get; init; }
        /// <summary>On a client configuration descriptor: 1 notifications, 2 indications, 0 none.</summary>
        public byte Enabled { get; set; }
    }

    private sealed class Gatt
    {
        private static readonly byte[] PrimaryService = [0x00, 0x28], CharacteristicDeclaration = [0x03, 0x28], ClientConfiguration = [0x02, 0x29];

        public List<(ushort First, ushort Last, byte[] Uuid)> Services { get; } = [];
        public List<Attribute> Attributes { get; } = [];

        private ushort Next => (ushort)(Attributes.Count + 1);

        public void Service(byte[] uuid)
        {
            Services.Add((Next, Next, uuid));
            Attributes.Add(new Attribute(Next, PrimaryService) { Read = () => uuid });
        }

        public Attribute Characteristic(byte[] uuid, byte properties, Func<byte[]>? read = null, Action<byte[]>? write = null)
        {
            var valueHandle = (ushort)(Next + 1);
            Attributes.Add(new Attribute(Next, CharacteristicDeclaration) { Read = () => [properties, .. U16(valueHandle), .. uuid] });
            var value = new Attribute(valueHandle, uuid) { Read = read, Written = write };
            Attributes.Add(value);
            if ((properties & (PropNotify | PropIndicate)) != 0)
            {
                value.Configuration = new Attribute(Next, ClientConfiguration) { IsConfiguration = true };
                Attributes.Add(value.Configuration);
            }

            Services[^1] = Services[^1] with { Last = Attributes[^1].Handle };
            return value;
        }

        public Attribute? Find(ushort handle) => handle >= 1 && handle <= Attributes.Count ? Attributes[handle - 1] : null;

        public void ClearConfigurations() => Attributes.ForEach(a => a.Enabled = 0);
    }
}
