/*
 * Classifies STM CAN frames for the CanProg transport. Three predicates match the frame identifier
 * against fixed values, and one checks whether the payload begins with a valid IWM preamble.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Transport.Can.CanProg.Internal;
using DORNEVAN.Transport.Can.CanProg.IWM;

namespace DORNEVAN.Transport.Can.CanProg;

internal static class CanMessageExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsBroadcastMessage(this ref StmCanFrame self)
    {
        return self.Id == 0x7DFu;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsRequestMessage(this ref StmCanFrame self)
    {
        return self.Id == 0x7E0u;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsResponseMessage(this ref StmCanFrame self)
    {
        return self.Id == 0x7E8u;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsIWMValidMessage(this ref StmCanFrame self)
    {
        // Views the payload as the preamble-only IWM layout and leaves the check to
        // IsValidPreambule.
        return self.ToData<IWMFramePartPreambuleOnly>().IsValidPreambule();
    }
}
