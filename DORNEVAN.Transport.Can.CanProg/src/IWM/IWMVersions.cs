/*
 * Protocol versions, stored as 16-bit values; only one is defined.
 */
namespace DORNEVAN.Transport.Can.CanProg.IWM;

internal enum IWMVersions: ushort
{
    Ver20 = 0x0200
}
