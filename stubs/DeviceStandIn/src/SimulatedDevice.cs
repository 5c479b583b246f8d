// Stand-in for the car-security device (the unit DORNEVAN.Bussiness attaches to, reads and configures): a simulated
// device answering the device protocol of DORNEVAN.Bussiness frame by frame, with the byte layouts the program's
// headers and reply parsers use (see README, "Device protocol"). UIMP 2.0: [src][dst][cmd][group]
// [id u16 LE] data; UIMP 1.0: [src][dst][cmd] payload. A reply swaps source and destination
// (DestinationPart.ToSourceCode / SourcePart.ToDestinationCode of Author.GlobalConf), a UIMP 2.0 reply sets bit 7
// of the command and keeps group and id. It knows its type, NRF/STM state, versions and revisions,
// serial, descriptor, manufactory info and a table of parameters that Get/SetParam read and change.
using System.Buffers.Binary;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Author.GlobalConf;

namespace StandIns.Device;

/// <summary>
/// One parameter of the device: its data type, access and value (little-endian).
/// </summary>
public sealed record DeviceParameter(PARAM_DATA_TYPE Type, PARAM_ACCESS_TYPE Access, byte[] Value)
{
    /// <summary>A number of the width its type gives (1, 2, 4 or 8 bytes).</summary>
    public static DeviceParameter Number(PARAM_DATA_TYPE type, long value, PARAM_ACCESS_TYPE access = PARAM_ACCESS_TYPE.PARAM_ACCESS_RW)
        => new(type, access, BitConverter.GetBytes(value)[..(1 << (type - PARAM_DATA_TYPE.PARAM_DATA_1_BYTE))]);

    public static DeviceParameter Text(string text, PARAM_ACCESS_TYPE access = PARAM_ACCESS_TYPE.PARAM_ACCESS_RO)
        => new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, access, Encoding.ASCII.GetBytes(text));
}

public sealed partial class SimulatedDevice
{
    private const PARAM_ACCESS_TYPE RO = PARAM_ACCESS_TYPE.PARAM_ACCESS_RO;

    /// <summary>The device types that speak UIMP 2.0; every other type speaks UIMP 1.0.</summary>
    private static readonly HashSet<DEVICE_TYPE> Uimp20Types =
    [
        DEVICE_TYPE.IGLA_TOR_NRF, DEVICE_TYPE.IGLA_X, DEVICE_TYPE.IGLA_X_ALARM, DEVICE_TYPE.IGLA_M, DEVICE_TYPE.IGLA_M2,
        DEVICE_TYPE.SIMPLE_INFO_TABLO, DEVICE_TYPE.MULTISERV_FD4G, DEVICE_TYPE.PELVITIX_TASB_NRF, DEVICE_TYPE.PELVITIX_X_NRF,
        DEVICE_TYPE.IGLA_X2_1, DEVICE_TYPE.IGLA_X2_2, DEVICE_TYPE.IGLA_X2_ALARM_1, DEVICE_TYPE.AUTOSTART_FD4G,
        DEVICE_TYPE.IGLA_X2_S1_RPP_1, DEVICE_TYPE.IGLA_X2_S1_RPP_2,
    ];

    private readonly object gate = new();
    private readonly Dictionary<(SERVER_CODE_TYPE Node, PARAM_ID_TYPE Id), DeviceParameter> parameters = new()
    {
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_PIN)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 1234, PARAM_ACCESS_TYPE.PARAM_ACCESS_NO),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SERVICE_MODE)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 0),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZ_TIME)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 20),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_GYRO_SHOCK1_LEVEL)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, 300),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_PROD_DATE)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 0x00220315, RO),
        [(SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_ID)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 1),
        // Autostart (SimulatedDevice.Autostart.cs): descriptor id, input data read from the car, output data written back,
        // the control mode (the engine's own, not the car's standard system) and the standard system's data.
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_ASTRT1_ID)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 1001, RO),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZL_IN)] = new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW, [0x4B, 0x45, 0x59, 0x2D, 0x49, 0x4E, 0x01, 0x02]),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZL_OUT)] = new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW, [0]),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZ_CTL_MODE)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, (long)AZ_CTL_MODE.AZ_CTL_MODE_MOTOR),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZL_STD)] = new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW, [0x53, 0x54, 0x44, 0x2D, 0x03, 0x04]),
        // Advanced options (SimulatedDevice.Advanced.cs): learned SOS, warning and alternative service buttons (0xFF none),
        // the count of ignored buttons, the radio's HID mode (phone pairing).
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_ALARM_BTN)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 0xFF),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_USER_WARNING_BTN)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 0xFF),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_ALT_SERV_BTN)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 0xFF),
        [(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_PIN_BTN_IGNOR)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 0),
        [(SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_HID_MODE)] = DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, (long)HID_MODE_TYPE.HID_MODE_BLE),
    };

    public DEVICE_TYPE Type { get; init; } = DEVICE_TYPE.IGLA_M;
    public bool SpeaksUimp20 => Uimp20Types.Contains(Type);
    public Version NrfVersion { get; init; } = new(8, 3, 0);
    public DateTime NrfRevision { get; init; } = new(2022, 6, 1);
    public Version StmVersion { get; init; } = new(2, 5, 3);
    public DateTime StmRevision { get; init; } = new(2022, 5, 20);
    /// <summary>The oldest program version the device works with (its answer to SetProtocolVersion).</summary>
    public Version MinAppVersion { get; init; } = new(1, 0);
    public string SerialNumber { get; init; } = "0123456789";
    public string Descriptor { get; set; } = "TOYOTA CAMRY 2018";
    public string ManufactoryInfo { get; init; } = "IGLA-M 2207 0123456789";
    public byte HardwareRevision { get; init; } = 3;

    public CMD_NRF_ID_MODE_TYPE NrfMode { get; set; } = CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_NORMAL;
    public bool InBootloader { get; set; }
    /// <summary>False: the device takes every frame and answers none (a device that stopped answering).</summary>
    public bool Answering { get; set; } = true;
    /// <summary>How often the STM was restarted.</summary>
    public int Restarts { get; private set; }

    public DeviceParameter? GetParameter(SERVER_CODE_TYPE node, PARAM_ID_TYPE id)
    {
        lock (gate) return Find(node, id);
    }

    public void SetParameter(SERVER_CODE_TYPE node, PARAM_ID_TYPE id, DeviceParameter? parameter)
    {
        lock (gate)
        {
            if (parameter is null) parameters.Remove((node, id));
            else parameters[(node, id)] = parameter;
        }
    }

    /// <summary>
    /// The replies to one request frame (unstuffed): none when the device does not know the command
    /// or does not answer.
    /// </summary>
    public IReadOnlyList<byte[]> Answer(ReadOnlySpan<byte> request)
    {
        lock (gate)
        {
            if (!Answering || request.Length < 3) return [];
            if (AnswerAdvanced(request) is { } advanced) return advanced;
            var reply = AnswerFlash(request) ?? ((COMMAND_CODE_TYPE)request[2] is >= COMMAND_CODE_TYPE.CMD_CODE_SET_PARAM_REQ and <= COMMAND_CODE_TYPE.CMD_CODE_EVENT
                ? AnswerUimp20(request)
                : AnswerUimp10(request));
            return reply is null ? [] : [reply];
        }
    }

    private byte[]? AnswerUimp20(ReadOnlySpan<byte> request)
    {
        if (request.Length < 6) return null;
        var command = (COMMAND_CODE_TYPE)request[2];
        var group = (CMD_GROUP_ID)request[3];
        var id = BinaryPrimitives.ReadInt16LittleEndian(request[4..]);
        var data = request[6..];
        var node = (SERVER_CODE_TYPE)new DestinationPart(request[1]).Dest;

        // A UIMP 1.0 device answers of UIMP 2.0 only the parameter reads (the wired type probe).
        if (!SpeaksUimp20 && command != COMMAND_CODE_TYPE.CMD_CODE_GET_PARAM_REQ) return null;

        byte[]? body = (command, group) switch
        {
            (COMMAND_CODE_TYPE.CMD_CODE_GET_PARAM_REQ, CMD_GROUP_ID.CMD_GROUP_ID_PARAM) => ParameterBody(node, (PARAM_ID_TYPE)id),
            (COMMAND_CODE_TYPE.CMD_CODE_SET_PARAM_REQ, CMD_GROUP_ID.CMD_GROUP_ID_PARAM) => Write(node, (PARAM_ID_TYPE)id, data),
            (COMMAND_CODE_TYPE.CMD_CODE_GET_STATUS_REQ, CMD_GROUP_ID.CMD_GROUP_ID_BOOT) when id == (short)CMD_BOOT_ID.CMD_BOOT_ID_GET_STATUS => StmState(),
            (COMMAND_CODE_TYPE.CMD_CODE_GET_STATUS_REQ, CMD_GROUP_ID.CMD_GROUP_ID_STM) when id == (short)CMD_STM_ID.GET_SYSTEM_INFO => [SystemInfo()],
            (COMMAND_CODE_TYPE.CMD_CODE_GET_STATUS_REQ, CMD_GROUP_ID.CMD_GROUP_ID_NRF) when id == (short)CMD_NRF_ID.CMD_NRF_GET_STATE => Raw(NrfMode),
            (COMMAND_CODE_TYPE.CMD_CODE_RUN_COMMAND_REQ, CMD_GROUP_ID.CMD_GROUP_ID_STM) when id == (short)CMD_STM_ID.CMD_STM_ID_REBOOT => Restart([(byte)CMD_STATUS.CMD_STATUS_STOP], data),
            (COMMAND_CODE_TYPE.CMD_CODE_RUN_COMMAND_REQ, CMD_GROUP_ID.CMD_GROUP_ID_STM) when id == (short)CMD_STM_ID.CMD_STM_ID_ASTRT_LEARN => StartAutostartTraining(),
            (COMMAND_CODE_TYPE.CMD_CODE_RUN_COMMAND_REQ, CMD_GROUP_ID.CMD_GROUP_ID_NRF) when id == (short)CMD_NRF_ID.MODE_CH => ChangeMode(data),
            _ => null,
        };
        return body is null ? null : Reply(request, 6, body, (byte)((byte)command | 0x80));
    }

    private byte[]? AnswerUimp10(ReadOnlySpan<byte> request)
    {
        var data = request[3..];
        var node = (SERVER_CODE_TYPE)new DestinationPart(request[1]).Dest;
        var id = data.Length < 2 ? PARAM_ID_TYPE.PARAM_ID_NA : (PARAM_ID_TYPE)BinaryPrimitives.ReadInt16LittleEndian(data);
        byte[]? body = (COMMAND_CODE_TYPE)request[2] switch
        {
            // GetParam [id u16] (a zero may follow): reply [id] + parameter body; SetParam [id u16][value]:
            // reply the body. UIMP 1.0 tells a missing parameter by access NO, as a secured one.
            COMMAND_CODE_TYPE.CMD_CODE_GET_PARAM when data.Length >= 2 => [.. data[..2], .. OrAccessNo(ParameterBody(node, id))],
            COMMAND_CODE_TYPE.CMD_CODE_SET_PARAM when data.Length >= 2 => OrAccessNo(Write(node, id, data[2..])),
            COMMAND_CODE_TYPE.CMD_CODE_SETPROTOCOLVERSION => [.. BigEndian((ushort)MinAppVersion.Major), .. BigEndian((ushort)MinAppVersion.Minor)],
            COMMAND_CODE_TYPE.CMD_CODE_GETVERSION => FirmwareVersion(data),
            COMMAND_CODE_TYPE.CMD_CODE_GETDESCRIPTION => [.. Encoding.ASCII.GetBytes(Descriptor), 0],
            COMMAND_CODE_TYPE.CMD_CODE_GETMANUFACTORYINFO => [.. Encoding.ASCII.GetBytes(ManufactoryInfo), 0],
            COMMAND_CODE_TYPE.CMD_CODE_GETSTATE => StmState(),
            COMMAND_CODE_TYPE.CMD_CODE_GETNRFSTATE => Raw(NrfMode),
            COMMAND_CODE_TYPE.CMD_CODE_STMRESET => Restart([]),
            COMMAND_CODE_TYPE.CMD_CODE_MODECHANGED => ChangeMode(data),
            _ => null,
        };
        return body is null ? null : Reply(request, 3, body);
    }

    /// <summary>
    /// A Get/SetParam reply body: access &lt;&lt; 4 | data type, then the value; empty when the device
    /// has no such parameter, without the value when it is secured (access NO).
    /// </summary>
    private byte[] ParameterBody(SERVER_CODE_TYPE node, PARAM_ID_TYPE id)
    {
        if (Find(node, id) is not { } parameter) return [];
        var head = (byte)((int)parameter.Access << 4 | (int)parameter.Type);
        return parameter.Access == PARAM_ACCESS_TYPE.PARAM_ACCESS_NO ? [head] : [head, .. parameter.Value];
    }

    private static byte[] OrAccessNo(byte[] body) => body is [] ? [0] : body;

    /// <summary>A writable parameter takes the value; the reply reads it back.</summary>
    private byte[] Write(SERVER_CODE_TYPE node, PARAM_ID_TYPE id, ReadOnlySpan<byte> value)
    {
        if (parameters.TryGetValue((node, id), out var parameter) && parameter.Access == PARAM_ACCESS_TYPE.PARAM_ACCESS_RW)
            parameters[(node, id)] = parameter with { Value = value.ToArray() };
        return ParameterBody(node, id);
    }

    private DeviceParameter? Find(SERVER_CODE_TYPE node, PARAM_ID_TYPE id) => Info(node, id) ?? parameters.GetValueOrDefault((node, id));

    /// <summary>What the device tells of itself, read-only; node STM (also DEST_DEVICE) or NRF.</summary>
    private DeviceParameter? Info(SERVER_CODE_TYPE node, PARAM_ID_TYPE id) => (node, id) switch
    {
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SWINF_DEV_TYPE) => new(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, RO, Raw(Type)),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_VERS) => new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, RO, [1, .. VersionText(StmVersion)]),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SOFT_VER) => new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, RO, VersionText(StmVersion)),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SWINF_REV) => new(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, RO, [0, .. Bcd(StmRevision)]),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SWINF_DESC_NAME) => DeviceParameter.Text(Descriptor),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_SERIAL_NUM) => DeviceParameter.Text(SerialNumber),
        (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_COM_BARCODE) => DeviceParameter.Text(ManufactoryInfo),
        (_, PARAM_ID_TYPE.PARAM_ID_HW_REV) => DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, HardwareRevision, RO),
        (SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_SWINF_NRF_VER) => new(PARAM_DATA_TYPE.PARAM_DATA_BLOB, RO, VersionText(NrfVersion)),
        (SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_SOFT_VER_STR) => new(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, RO, [.. Bcd(NrfRevision).Reverse(), 0]),
        _ => null,
    };

    /// <summary>UIMP 1.0 firmware version: [type] then the NRF's [major][minor] or the STM's build date.</summary>
    private byte[]? FirmwareVersion(ReadOnlySpan<byte> data)
    {
        if (data.IsEmpty) return null;
        var type = (FW_VERSION_TYPE)data[0];
        return type == FW_VERSION_TYPE.FW_VERSION_NRF
            ? [data[0], (byte)NrfVersion.Major, (byte)NrfVersion.Minor]
            : [data[0], 0, .. Bcd(StmRevision)];
    }

    /// <summary>STM state: [bootloader][application], each TRG ON (ready) or OFF.</summary>
    private byte[] StmState() => InBootloader ? [(byte)TRG.ON, (byte)TRG.OFF] : [(byte)TRG.OFF, (byte)TRG.ON];

    /// <summary>System info: bootloader state in bits 0–1, application state in bits 2–3.</summary>
    private byte SystemInfo() => (byte)(StmState()[0] | StmState()[1] << 2);

    private byte[] Restart(byte[] answer, ReadOnlySpan<byte> bootState = default)
    {
        Restarts++;
        Boot(bootState);
        return answer;
    }

    /// <summary>The NRF takes the mode and echoes it.</summary>
    private byte[]? ChangeMode(ReadOnlySpan<byte> data)
    {
        if (!MemoryMarshal.TryRead(data, out CMD_NRF_ID_MODE_TYPE mode)) return null;
        NrfMode = mode;
        return Raw(NrfMode);
    }

    private static byte[] Reply(ReadOnlySpan<byte> request, int headerLength, ReadOnlySpan<byte> body, byte? command = null)
    {
        var reply = new byte[headerLength + body.Length];
        request[..headerLength].CopyTo(reply);
        reply[0] = new DestinationPart(request[1]).ToSourceCode().Value;
        reply[1] = new SourcePart(request[0]).ToDestinationCode().Value;
        if (command is { } code) reply[2] = code;
        body.CopyTo(reply.AsSpan(headerLength));
        return reply;
    }

    /// <summary>A value as the program's structs lay it out (little-endian, its own width).</summary>
    private static byte[] Raw<T>(T value) where T : unmanaged => MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in value)).ToArray();

    private static byte[] BigEndian(ushort value) => [(byte)(value >> 8), (byte)value];

    /// <summary>Version text as the firmware keeps it: "major.minor.patch" and a zero.</summary>
    private static byte[] VersionText(Version version) => [.. Encoding.ASCII.GetBytes($"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}"), 0];

    /// <summary>A date as BCD bytes [yy][mm][dd].</summary>
    private static byte[] Bcd(DateTime date) =>
        [ToBcd(date.Year - 2000), ToBcd(date.Month), ToBcd(date.Day)];

    private static byte ToBcd(int value) => byte.Parse(value.ToString("00"), NumberStyles.HexNumber);
}
