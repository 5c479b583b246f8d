/*
 * Classifies a StmCanFrame by comparing its Id with three fixed 11-bit identifiers, and checks
 * whether its data carries a valid IWM preamble.
 */
using DORNEVAN.Transport.Can.CanProg.Internal;
using DORNEVAN.Transport.Can.CanProg.IWM;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Can.CanProg
{
    internal static class CanMessageExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsBroadcastMessage(this ref StmCanFrame self)
            => self.Id == 0x7DF; // 11 bit => 2015

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsRequestMessage(this ref StmCanFrame self)
            => self.Id == 0x7E0; // 11 bit => 2016

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsResponseMessage(this ref StmCanFrame self)
            => self.Id == 0x7E8; // 11 bit => 2024

        /// <summary>
        /// Reinterprets the frame data through ToData as IWMFramePartPreambuleOnly and leaves the
        /// decision to that type's IsValidPreambule.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsIWMValidMessage(this ref StmCanFrame self)
            => self.ToData<IWMFramePartPreambuleOnly>().IsValidPreambule();
    }
}
