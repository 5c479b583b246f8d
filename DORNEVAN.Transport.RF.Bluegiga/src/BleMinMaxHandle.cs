/*
 * Value record holding a pair of 16-bit handles that mark a start and an end.
 */
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal readonly record struct BleMinMaxHandle(ushort StartHandle, ushort EndHandle)
{
}
