/*
 * Pairs a raw UUID byte array with a 16-bit attribute handle.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal record BleAttribute(byte[] Uuid, ushort Handle);
