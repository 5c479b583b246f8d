/*
 * Kind of CAN frame, data or remote, stored as uint.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal enum CanFrameType : uint
{
    DataFrame = 0,
    RemoteFrame = 1
}
