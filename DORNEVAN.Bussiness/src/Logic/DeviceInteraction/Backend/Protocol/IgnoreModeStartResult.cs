/*
 * Packed result layout: the enum result field, then a one-byte timeout, with no padding between
 * them.
 */
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct IgnoreModeStartResult<T> where T : System.Enum
{
    public T Result;
    public byte Timeout;
}
