/*
 * CAN identifier format; Unknown uses uint.MaxValue, outside 0 and 1.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal enum CanIdType : uint
{
    Unknown = uint.MaxValue,
    StandardId = 0,
    ExtendedId = 1
}
