/*
 * Record pairing a UUID held as raw bytes with a 16-bit attribute handle.
 */
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal record BleAttribute(byte[] Uuid, ushort Handle)
{
}
