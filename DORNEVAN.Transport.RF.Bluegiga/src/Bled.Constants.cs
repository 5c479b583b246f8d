/*
 * Holds shared constants for the Bluegiga transport: operation, restart and connection timeouts,
 * an attribute payload size, command bytes and 16-bit GATT attribute UUIDs and descriptor values.
 */
using System;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class BledConstants
{
    public const Int32 AttMaximumTransmissionUnit = 20;
    public const Int32 ButtonlessSwitchSuccessCode = 0x01;
    public static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(5);
    public static readonly TimeSpan DeviceRestartTimeout = TimeSpan.FromSeconds(10);
    public static readonly TimeSpan DeviceConnectionTimeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Each two-byte array is a 16-bit value stored low byte first, so 0x2902 is kept as 0x02,
    /// 0x29.
    /// </summary>
    public static readonly Byte[] CharacteristicClientConfigUuid = [0x02, 0x29];
    public static readonly Byte[] CharacteristicUserDescriptionUuid = [0x01, 0x29];
    public static readonly Byte[] CharacteristicUuid = new [] { (Byte)0x03, (Byte)0x28 };
    public static readonly Byte[] ServiceUuid = new [] { (Byte)0x00, (Byte)0x28 };
    /// <summary>
    /// Client configuration descriptor values, also low byte first: 0x0001 turns on notifications,
    /// 0x0002 indications, and 0x0000 neither.
    /// </summary>
    public static readonly Byte[] CccValueNone = new [] { (Byte)0x00, (Byte)0x00 };
    public static readonly Byte[] CccValueNotification = new [] { (Byte)0x01, (Byte)0x00 };
    public static readonly Byte[] CccValueIndication = new [] { (Byte)0x02, (Byte)0x00 };
    public static readonly Byte[] CEnterDFU = [0x01];
}
