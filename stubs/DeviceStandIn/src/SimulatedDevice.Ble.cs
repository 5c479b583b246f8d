// Stand-in for the car-security device: what only its radio (the NRF's BLE side) holds, served by the
// BLE front (BleFront.cs): the name and signal it advertises, the values of its own GATT services
// (SLS radio power, BLS battery emergency level, TIS tag information) and the store of its secure DFU
// bootloader (the init packet and firmware the program uploaded, each kept once executed).
namespace StandIns.Device;

/// <summary>One reading of the tag information service (TIS): tag number, its RSSI, battery and tag type.</summary>
public readonly record struct TagReading(byte Number, sbyte Rssi, byte Battery, byte TagType);

public sealed partial class SimulatedDevice
{
    private TagReading tag;

    /// <summary>The complete local name the radio advertises (the program reads the device type from it).</summary>
    public string AdvertisedName { get; init; } = "Igla-X";

    /// <summary>The signal the dongle reports for the device's adverts (dBm).</summary>
    public sbyte Rssi { get; set; } = -55;

    /// <summary>SLS: the radio's transmit power (dBm).</summary>
    public sbyte RadioPower { get; set; } = -4;

    /// <summary>BLS: the battery level (percent) below which the device raises its emergency.</summary>
    public byte BatteryEmergencyLevel { get; set; } = 20;

    /// <summary>TIS: the tag the device hears now; a change is notified to a listening program.</summary>
    public TagReading Tag
    {
        get => tag;
        set
        {
            tag = value;
            TagChanged?.Invoke(value);
        }
    }

    public event Action<TagReading>? TagChanged;

    /// <summary>The secure DFU bootloader's store.</summary>
    public DfuStore Dfu { get; } = new();
}

/// <summary>
/// What the secure DFU bootloader took: the init packet and the firmware, each as executed by the
/// program; how many init packet (command) objects it was asked to create; and a fault to simulate.
/// </summary>
public sealed class DfuStore
{
    public byte[] InitPacket { get; internal set; } = [];
    public byte[] Firmware { get; internal set; } = [];
    public int CommandObjectsCreated { get; internal set; }

    /// <summary>True: the bootloader reports a wrong CRC-32 for every checksum request.</summary>
    public bool WrongChecksum { get; set; }
}
