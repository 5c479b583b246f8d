/*
 * Holds a start and an end handle as one immutable value.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal readonly record struct BleMinMaxHandle(ushort StartHandle, ushort EndHandle);
