/*
 * Builds module command frames as byte arrays. Each frame has a four-byte header: message type
 * 0x00 for command, payload length, a fixed byte, and the command id. The payload follows the
 * header. Multi-byte values are written low byte first, so a ushort of 0x0140 becomes 0x40, 0x01.
 * FindGroupsAsync and FindAttributesAsync in CharacteristicsCache send
 * PrepareClientReadPrimaryGroup and PrepareFindAttributesCommand.
 */
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class DeviceCommands
{
    public static class Prebuilt
    {
        /// <summary>
        /// These arrays are shared static instances, so callers must not write into them, or every
        /// later send changes.
        /// </summary>
        public static readonly byte[] ScanForAllDevicesCommand = [0x00, 0x01, 0x06, 0x02, 0x02];
        public static readonly byte[] DeactivateScanning = [0x00, 0x00, 0x06, 0x04];
    }

    /// <summary>
    /// The payload is one byte: 1 when dfu is true, otherwise 0.
    /// </summary>
    public static byte[] PrepareSystemResetCommand(bool dfu)
    {
        return
        [
            0x00,
            0x01,
            0x00,
            0x00,
            dfu
                ? (byte)0x01
                : (byte)0x00
        ];
    }

    /// <summary>
    /// The payload length is 5: two ushorts plus the active flag. For example, interval 0x0140
    /// becomes bytes 0x40, 0x01.
    /// </summary>
    public static byte[] PrepareSetScanParametersCommand(ushort interval, ushort window, bool isActive)
    {
        return
        [
            0x00,
            0x05,
            0x06,
            0x07,
            (byte)(interval & 0xFF),
            (byte)(interval >> 8 & 0xFF),
            (byte)(window & 0xFF),
            (byte)(window >> 8 & 0xFF),
            isActive
                ? (byte)0x01
                : (byte)0x00
        ];
    }

    /// <summary>
    /// The payload length is 15: six address bytes, one address-type byte and four ushorts. The
    /// address must have at least six bytes, and the first six are copied in GetAddressBytes order.
    /// </summary>
    public static byte[] PrepareConnectCommand(PhysicalAddress address, byte addressType, ushort connMin, ushort connMax,
                                               ushort connTimeout, ushort latency)
    {
        var bytes = address.GetAddressBytes();
        return
        [
            0x00,
            0x0F,
            0x06,
            0x03,
            bytes[0],
            bytes[1],
            bytes[2],
            bytes[3],
            bytes[4],
            bytes[5],
            addressType,
            (byte)(connMin & 0xFF),
            (byte)(connMin >> 8 & 0xFF),
            (byte)(connMax & 0xFF),
            (byte)(connMax >> 8 & 0xFF),
            (byte)(connTimeout & 0xFF),
            (byte)(connTimeout >> 8 & 0xFF),
            (byte)(latency & 0xFF),
            (byte)(latency >> 8 & 0xFF)
        ];
    }

    /// <summary>
    /// The payload is just the connection byte.
    /// </summary>
    public static byte[] PrepareDisconnectCommand(byte connection)
    {
        return
        [
            0x00,
            0x01,
            0x03,
            0x00,
            connection
        ];
    }

    /// <summary>
    /// The payload length is 5: the connection byte plus the start and end handles, low byte first.
    /// </summary>
    public static byte[] PrepareFindAttributesCommand(byte connection, ushort startHandle, ushort endHandle)
    {
        return
        [
            0x00,
            0x05,
            0x04,
            0x03,
            connection,
            (byte)(startHandle & 0xFF),
            (byte)(startHandle >> 8 & 0xFF),
            (byte)(endHandle & 0xFF),
            (byte)(endHandle >> 8 & 0xFF)
        ];
    }

    /// <summary>
    /// The array is 10 + n bytes and the payload length is 6 + n, with n the UUID length written at
    /// byte 9. For example, a 2-byte UUID gives a 12-byte array with payload length 8.
    /// </summary>
    public static byte[] PrepareClientReadByGroupType(byte connection, ushort minHandle, ushort maxHandle,
                                                      ReadOnlySpan<byte> uuid)
    {
        var idLength = (byte)uuid.Length;
        var bytes = new byte[10 + idLength];
        bytes[0] = 0x00; // messageType: command
        bytes[1] = (byte)(6 + idLength); // payloadLength

        bytes[2] = 0x04;
        bytes[3] = 0x01; // commandId: clientReadByGroupType
        bytes[4] = connection;
        bytes[5] = (byte)(minHandle & 0xFF);
        bytes[6] = (byte)(minHandle >> 8 & 0xFF);
        bytes[7] = (byte)(maxHandle & 0xFF);
        bytes[8] = (byte)(maxHandle >> 8 & 0xFF);

        bytes[9] = idLength;
        uuid.CopyTo(bytes.AsSpan().Slice(10));

        return bytes;
    }

    /// <summary>
    /// This uses the same layout as PrepareClientReadByGroupType. The handle range is 0x0001 to
    /// 0xFFFF and a fixed two-byte UUID follows its length byte, giving 12 bytes with payload
    /// length 8.
    /// </summary>
    public static byte[] PrepareClientReadPrimaryGroup(byte connection)
    {
        return
        [
            0x00,
            0x08,
            0x04,
            0x01,
            connection,
            0x01,
            0x00,
            0xFF,
            0xFF,
            0x02,
            0x00,
            0x28
        ];
    }

    /// <summary>
    /// The payload length is 3: the connection byte plus the attribute handle.
    /// </summary>
    public static byte[] PrepareReadAttributeCommand(byte connection, ushort attributeHandle)
    {
        return
        [
            0x00,
            0x03,
            0x04,
            0x04,
            connection,
            (byte)(attributeHandle & 0xFF),
            (byte)(attributeHandle >> 8 & 0xFF)
        ];
    }

    /// <summary>
    /// The payload length is 4 + n: connection, two handle bytes and the value-length byte. For
    /// example, a 3-byte value gives an 11-byte array with bytes[1] = 7 and bytes[7] = 3.
    /// </summary>
    public static byte[] PrepareWriteAttribute(byte connection, ushort attributeHandle, ReadOnlyMemory<byte> value)
    {
        var length = (byte)value.Length;
        var bytes = new byte[8 + value.Length];
        bytes[0] = 0x00;                           // messageType: command
        bytes[1] = (byte)(4 + length);             // payloadLength: variable
        bytes[2] = 0x04;
        bytes[3] = 0x05;                           // commandId: Write attribute

        bytes[4] = connection;
        bytes[5] = (byte)attributeHandle;
        bytes[6] = (byte)(attributeHandle >> 8);
        bytes[7] = length;
        var span = value.Span;
        span.CopyTo(bytes.AsSpan().Slice(8));

        return bytes;
    }

    /// <summary>
    /// The layout matches PrepareWriteAttribute; only the command id differs.
    /// </summary>
    public static byte[] PrepareWriteCommand(byte connection, ushort attributeHandle, ReadOnlyMemory<byte> value)
    {
        var length = (byte)value.Length;
        var bytes = new byte[8 + value.Length];
        bytes[0] = 0x00;                           // messageType: command
        bytes[1] = (byte)(4 + length);             // payloadLength: variable
        bytes[2] = 0x04;
        bytes[3] = 0x06;                           // commandId: Write (without response)
        bytes[4] = connection;
        bytes[5] = (byte)attributeHandle;
        bytes[6] = (byte)(attributeHandle >> 8);

        bytes[7] = length;
        var span = value.Span;
        span.CopyTo(bytes.AsSpan().Slice(8));

        return bytes;
    }

}
