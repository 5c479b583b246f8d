using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;

// Payloads laid directly after a UIMP header (Pack = 1: wire order, no padding).
// UIMP 1.0 payloads named *BigEndian10 are stored most significant byte first; the others are
// little-endian as on the wire of UIMP 2.0.

/// <summary>Two values sent one after the other.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct AdditionalData<TFirst, TSecond>(TFirst first, TSecond second)
{
    public TFirst First = first;
    public TSecond Second = second;
}

/// <summary>RUN_COMMAND payload: a command status followed by its argument.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct CommandStatusWithData<TData>(CMD_STATUS status, TData data)
{
    public CMD_STATUS Status = status;
    public TData Data = data;
}

/// <summary>UIMP 2.0 BOOT/FLASH payload: operation byte, start and end address.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct FlashCommandDataLittleEndian20(FLASH_CMD operation, uint startAddress, uint endAddress)
{
    public byte Operation = (byte)operation;
    public uint StartAddress = LittleEndian(startAddress);
    public uint EndAddress = LittleEndian(endAddress);

    internal static uint LittleEndian(uint value) => BitConverter.IsLittleEndian ? value : BinaryPrimitives.ReverseEndianness(value);
}

/// <summary>UIMP 2.0 BOOT/FLASH payload with the CRC of the range.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct FlashCommandCRCDataLittleEndian20(FLASH_CMD operation, uint startAddress, uint endAddress, ushort crc)
{
    public byte Operation = (byte)operation;
    public uint StartAddress = FlashCommandDataLittleEndian20.LittleEndian(startAddress);
    public uint EndAddress = FlashCommandDataLittleEndian20.LittleEndian(endAddress);
    public ushort CRC = BitConverter.IsLittleEndian ? crc : BinaryPrimitives.ReverseEndianness(crc);
}

/// <summary>UIMP 2.1 FLASHING payload: start and end address.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct FlashCommandDataLittleEndian21(uint startAddress, uint endAddress)
{
    public uint StartAddress = FlashCommandDataLittleEndian20.LittleEndian(startAddress);
    public uint EndAddress = FlashCommandDataLittleEndian20.LittleEndian(endAddress);
}

/// <summary>UIMP 2.1 FLASHING erase payload.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct EraseFlashDataLittleEndian21(uint startAddress, uint endAddress)
{
    public uint StartAddress = FlashCommandDataLittleEndian20.LittleEndian(startAddress);
    public uint EndAddress = FlashCommandDataLittleEndian20.LittleEndian(endAddress);
}

/// <summary>UIMP 2.1 FLASHING CRC payload: range and its 32-bit CRC.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct FlashCommandCRCDataLittleEndian21(uint startAddress, uint endAddress, uint crc)
{
    public uint StartAddress = FlashCommandDataLittleEndian20.LittleEndian(startAddress);
    public uint EndAddress = FlashCommandDataLittleEndian20.LittleEndian(endAddress);
    public uint CRC = FlashCommandDataLittleEndian20.LittleEndian(crc);
}

/// <summary>UIMP 1.0 write-CRC payload: start, end and CRC, big-endian.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct WriteCrcContentsBidEndian10(uint startAddress, uint endAddress, ushort crc)
{
    public uint StartAddress = BigEndian(startAddress);
    public uint EndAddress = BigEndian(endAddress);
    public ushort CRC = BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(crc) : crc;

    internal static uint BigEndian(uint value) => BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(value) : value;
}

/// <summary>UIMP 1.0 write-flash payload: start address big-endian and the data length; the data follows.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct WriteFlashContentsBigEndian10(uint startAddress, byte length)
{
    public uint StartAddress = WriteCrcContentsBidEndian10.BigEndian(startAddress);
    public byte Length = length;
}

/// <summary>UIMP 1.0 jump-to-bootloader payload: firmware revision and its packed date version.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct JumpToBootloaderContents10(byte revision, uint version)
{
    public byte Revision = revision;
    public uint Version = version;
}

/// <summary>UIMP 1.0 set-protocol-version payload: major and minor, big-endian 16-bit.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetProtocolVersionContents10(ushort major, ushort minor)
{
    public ushort Major = BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(major) : major;
    public ushort Minor = BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(minor) : minor;
}
