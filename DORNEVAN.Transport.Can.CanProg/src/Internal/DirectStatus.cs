/*
 * Mode for the set-speed command; discovery always sends Silent.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

enum DirectStatus
{
    Normal,
    Silent,
    Unknown
}
