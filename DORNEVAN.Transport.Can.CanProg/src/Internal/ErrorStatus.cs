/*
 * Device error codes; None shares Mode's value, so they compare equal.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

enum ErrorStatus
{
    Mode,
    None = Mode,
    Send,
    BufferRx,
    BufferTx,
    Speed,
    Filter,
    Cmd,
    Unkown
}
