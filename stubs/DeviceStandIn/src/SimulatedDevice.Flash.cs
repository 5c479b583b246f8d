// Stand-in for the car-security device: its bootloader, flash memory and file system, as the flashing
// of DORNEVAN.Bussiness uses them (README, "Device protocol"). The flash keeps what is written (erased bytes read 0xFF;
// a write only clears bits, so a write without an erase spoils the image) and checks the CRC the
// program sends against its own: UIMP 1.0 and 2.0 the two's complement of the byte sum of the range,
// UIMP 2.1 a CRC-32 (polynomial 0x04C11DB7, initial 0, not reflected, inverted, as the .xbin header).
// A matching CRC marks the application valid; an erase or a jump to the bootloader marks it invalid,
// and a restart enters the bootloader while it is. The file system keeps the files written; a reboot
// with BOOT_STATE 0xFF installs the firmware of the .xbin the file "boot" names.
using System.Buffers.Binary;
using System.Text;
using Author.GlobalConf;

namespace StandIns.Device;

public sealed partial class SimulatedDevice
{
    private readonly Dictionary<uint, byte> flash = [];
    private readonly Dictionary<string, List<byte>> files = [];
    private string? openFile;
    private bool applicationValid = true;

    /// <summary>The firmware the bootloader last installed from the file system.</summary>
    public byte[]? InstalledFirmware { get; private set; }

    /// <summary>The bytes of the flash from <paramref name="start"/> on.</summary>
    public byte[] ReadFlash(uint start, int length)
    {
        lock (gate) return [.. Enumerable.Range(0, length).Select(i => flash.GetValueOrDefault(start + (uint)i, (byte)0xFF))];
    }

    /// <summary>The files written, by name.</summary>
    public IReadOnlyDictionary<string, byte[]> Files
    {
        get { lock (gate) return files.ToDictionary(f => f.Key, f => f.Value.ToArray()); }
    }

    /// <summary>UIMP 2.1 file system answers: the IGLA X types from STM version 2 on.</summary>
    private bool FileSystem21 => Type is DEVICE_TYPE.IGLA_X or DEVICE_TYPE.IGLA_X2_1 or DEVICE_TYPE.IGLA_X2_2 && StmVersion.Major >= 2;

    /// <summary>The reply to a bootloader, flash or file system frame; null for any other frame.</summary>
    private byte[]? AnswerFlash(ReadOnlySpan<byte> request)
    {
        var command = (COMMAND_CODE_TYPE)request[2];
        if (command is COMMAND_CODE_TYPE.CMD_CODE_RUN_COMMAND_REQ or COMMAND_CODE_TYPE.CMD_CODE_SET_STATUS_REQ)
        {
            if (request.Length < 6 || !SpeaksUimp20) return null;
            var data = request[6..];
            byte[]? body = ((CMD_GROUP_ID)request[3], BinaryPrimitives.ReadInt16LittleEndian(request[4..])) switch
            {
                (CMD_GROUP_ID.CMD_GROUP_ID_BOOT, (short)CMD_BOOT_ID.CMD_BOOT_ID_MODE) when command == COMMAND_CODE_TYPE.CMD_CODE_SET_STATUS_REQ && data.Length > 0 && data[0] == (byte)TRG.ON
                    => JumpToBootloader([(byte)TRG.OK]),
                (CMD_GROUP_ID.CMD_GROUP_ID_BOOT, (short)CMD_BOOT_ID.CMD_BOOT_ID_FLASH) when data.Length > 0 => Flash20(data),
                // UIMP 2.1: 3 erase, 4 write, 5 CRC, each [start u32][end u32] (+ data, + crc u32)
                (CMD_GROUP_ID.CMD_GROUP_ID_BOOT, 3) when data.Length >= 8 => [Status(EraseFlash(Le32(data), Le32(data[4..])))],
                (CMD_GROUP_ID.CMD_GROUP_ID_BOOT, 4) when data.Length >= 8 => [Status(WriteFlash(Le32(data), data[8..]))],
                (CMD_GROUP_ID.CMD_GROUP_ID_BOOT, 5) when data.Length >= 12 => [Status(Check(Crc32(Le32(data), Le32(data[4..])) == Le32(data[8..])))],
                (CMD_GROUP_ID.CMD_GROUP_ID_FS, var id) => FileCommand((CMD_FS_ID)id, data),
                _ => null,
            };
            return body is null ? null : Reply(request, 6, body, (byte)(request[2] | 0x80));
        }

        // UIMP 1.0, big-endian: erase; write [start u32][length] + data; CRC [start u32][end u32][crc u16]
        var payload = request[3..];
        byte[]? answer = command switch
        {
            COMMAND_CODE_TYPE.CMD_CODE_JUMPTOBOOTLOADER => JumpToBootloader([]),
            COMMAND_CODE_TYPE.CMD_CODE_ERASEFLASH => [(byte)(EraseFlash(0, uint.MaxValue) ? TRG.TRG_READY : TRG.TRG_ERROR)],
            COMMAND_CODE_TYPE.CMD_CODE_WRITEFLASH when payload.Length >= 5 && payload.Length >= 5 + payload[4]
                => BigEndian(WriteFlash(BinaryPrimitives.ReadUInt32BigEndian(payload), payload.Slice(5, payload[4])) ? payload[4] : (ushort)0),
            COMMAND_CODE_TYPE.CMD_CODE_WRITECRC when payload.Length >= 10 => [.. payload.Slice(8, 2), .. BigEndian(Check16(
                BinaryPrimitives.ReadUInt32BigEndian(payload), BinaryPrimitives.ReadUInt32BigEndian(payload[4..]), BinaryPrimitives.ReadUInt16BigEndian(payload[8..])))],
            COMMAND_CODE_TYPE.CMD_CODE_FULLRESET => Restart([]),
            _ => null,
        };
        return answer is null ? null : Reply(request, 3, answer);
    }

    /// <summary>
    /// UIMP 2.0 BOOT/FLASH: [op][start u32][end u32], write data or crc u16 after it; the reply repeats
    /// these 9 bytes and adds the TRG (erase, write) or the device's CRC (check).
    /// </summary>
    private byte[] Flash20(ReadOnlySpan<byte> data)
    {
        var head = new byte[9];
        data[..Math.Min(9, data.Length)].CopyTo(head);
        var (start, end) = (Le32(head.AsSpan(1)), Le32(head.AsSpan(5)));
        return (FLASH_CMD_TYPE)head[0] switch
        {
            FLASH_CMD_TYPE.FLASH_CMD_ERASE => [.. head, (byte)(EraseFlash(0, uint.MaxValue) ? TRG.OK : TRG.INVALID_REQUEST)],
            FLASH_CMD_TYPE.FLASH_CMD_PROGRAM => [.. head, (byte)(WriteFlash(start, data[Math.Min(9, data.Length)..]) ? TRG.OK : TRG.INVALID_REQUEST)],
            _ when data.Length >= 11 => [.. head, .. Le16(Check16(start, end, BinaryPrimitives.ReadUInt16LittleEndian(data[9..])))],
            _ => [.. head, (byte)TRG.INVALID_REQUEST],
        };
    }

    /// <summary>The device's CRC of [start, end] (UIMP 1.0/2.0); the application is valid when it is the one awaited.</summary>
    private ushort Check16(uint start, uint end, ushort awaited)
    {
        var actual = Sum16(start, end);
        Check(actual == awaited);
        return actual;
    }

    /// <summary>The bootloader starts at once; the application stays invalid until a CRC matches.</summary>
    private byte[] JumpToBootloader(byte[] answer)
    {
        InBootloader = true;
        applicationValid = false;
        return answer;
    }

    /// <summary>Only the bootloader erases (the whole flash, or [start, end]).</summary>
    private bool EraseFlash(uint start, uint end)
    {
        if (!InBootloader) return false;
        foreach (var address in flash.Keys.Where(a => a >= start && a <= end).ToList()) flash.Remove(address);
        applicationValid = false;
        return true;
    }

    /// <summary>Only the bootloader writes; flash bits only go from 1 to 0.</summary>
    private bool WriteFlash(uint start, ReadOnlySpan<byte> bytes)
    {
        if (!InBootloader) return false;
        for (var i = 0; i < bytes.Length; i++)
            flash[start + (uint)i] = (byte)(flash.GetValueOrDefault(start + (uint)i, (byte)0xFF) & bytes[i]);
        return true;
    }

    private bool Check(bool match) => applicationValid = match;

    /// <summary>
    /// What a restart starts: the bootloader (BOOT_STATE 0xF0/0xF1, or no valid application), the
    /// firmware the file system holds (0xFF), else the application.
    /// </summary>
    private void Boot(ReadOnlySpan<byte> bootState)
    {
        var state = bootState.Length >= 2 ? (BOOT_STATE_TYPE)BinaryPrimitives.ReadInt16LittleEndian(bootState) : default;
        InBootloader = state switch
        {
            BOOT_STATE_TYPE.BOOT_MODE_BOOT_START_IMMEDIATE or BOOT_STATE_TYPE.BOOT_MODE_BOOT_START_DORMANT => true,
            BOOT_STATE_TYPE.BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_FS_APP => !InstallFromFileSystem(),
            _ => !applicationValid,
        };
    }

    /// <summary>The file "boot" names the .xbin (header: metadata size at 4, firmware size at 8, both u32).</summary>
    private bool InstallFromFileSystem()
    {
        if (!files.TryGetValue("boot", out var boot) || !files.TryGetValue(Encoding.ASCII.GetString([.. boot.TakeWhile(b => b != 0)]), out var xbin) || xbin.Count < 24)
            return false;
        var image = xbin.ToArray();
        var (metadata, firmware) = ((int)Le32(image.AsSpan(4)), (int)Le32(image.AsSpan(8)));
        if (24 + metadata + firmware > image.Length) return false;
        InstalledFirmware = image[(24 + metadata)..(24 + metadata + firmware)];
        return applicationValid = true;
    }

    /// <summary>
    /// FS group: open [name 0 mode 0] (creates the file anew), write (data; reply the count written),
    /// close. UIMP 2.1 answers CMD_STATUS (open/close RUN = done), UIMP 2.0 the open/close codes.
    /// </summary>
    private byte[]? FileCommand(CMD_FS_ID id, ReadOnlySpan<byte> data)
    {
        switch (id)
        {
            case CMD_FS_ID.CMD_FS_ID_OPEN:
                var name = Encoding.ASCII.GetString(data[..Math.Max(0, data.IndexOf((byte)0))]);
                var opened = name.Length > 0;
                if (opened)
                {
                    openFile = name;
                    files[name] = [];
                }
                return FileSystem21
                    ? [(byte)(opened ? CMD_STATUS.CMD_STATUS_RUN : CMD_STATUS.CMD_STATUS_ERR)]
                    : [(byte)(opened ? CMD_FS_ID_OPEN_TYPE.CMD_FS_ID_OPEN_OK : CMD_FS_ID_OPEN_TYPE.CMD_FS_ID_OPEN_ERR)];
            case CMD_FS_ID.CMD_FS_ID_WRITE:
                var written = openFile is null ? 0 : data.Length;
                if (openFile is not null) files[openFile].AddRange(data);
                return FileSystem21
                    ? [(byte)(openFile is null ? CMD_STATUS.CMD_STATUS_ERR : CMD_STATUS.CMD_STATUS_STOP), .. BitConverter.GetBytes(written)]
                    : BitConverter.GetBytes(written);
            case CMD_FS_ID.CMD_FS_ID_CLOSE:
                openFile = null;
                return [FileSystem21 ? (byte)CMD_STATUS.CMD_STATUS_RUN : (byte)CMD_FS_ID_CLOSE_TYPE.CMD_FS_ID_CLOSE_OK];
            default:
                return null;
        }
    }

    /// <summary>UIMP 2.1 answer: CMD_STATUS done or error.</summary>
    private static byte Status(bool done) => (byte)(done ? CMD_STATUS.CMD_STATUS_STOP : CMD_STATUS.CMD_STATUS_ERR);

    /// <summary>Two's complement of the 16-bit sum of the bytes of [start, end].</summary>
    private ushort Sum16(uint start, uint end) => (ushort)-ReadFlash(start, (int)(end - start + 1)).Sum(b => b);

    private uint Crc32(uint start, uint end)
    {
        uint crc = 0;
        foreach (var b in ReadFlash(start, (int)(end - start + 1)))
        {
            crc ^= (uint)b << 24;
            for (var bit = 0; bit < 8; bit++) crc = (crc & 0x80000000) != 0 ? crc << 1 ^ 0x04C11DB7 : crc << 1;
        }
        return ~crc;
    }

    private static uint Le32(ReadOnlySpan<byte> bytes) => BinaryPrimitives.ReadUInt32LittleEndian(bytes);

    private static byte[] Le16(ushort value) => [(byte)value, (byte)(value >> 8)];
}
