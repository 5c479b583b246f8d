/*
 * Builds the IWM frame structs: a head frame, flow-control responses and numbered data frames.
 * Each constructor gets MaxPacketsCount cast to a byte as its first argument. The Frame field tags
 * the kind: 0x01 for head, 0x02 for data, 0x03 for responses. In the responses, Flow is 0x00, 0x01
 * and 0x02 in the ready, pause and interrupt builders.
 */
using Author.GlobalConf;
using DORNEVAN.Transport.Can.CanProg.IWM;
using System.Runtime.CompilerServices;

namespace JALTENIX.Client.Igla.Internal.Peripherals.Utils
{
    internal static class IWMInteropExtensions
    {
        private const int MaxPacketsCount = 255;
        private const uint DefaultNoSalt = 0xFFFFFFFF;

        /// <summary>
        /// Size is cast to ushort, so a size above 65535 wraps; for example, 70000 is written as
        /// 4464.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameHead CreateIWMHead(ref UniversalHeader self, int size, IWMVersions version)
            => new((byte)MaxPacketsCount,
                new FrameAndSizePart { Frame = 0x01, Size = (ushort)size }, self.Client, self.Server, self.Command, (ushort)version);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameResponse CreateIWMResponseReadyToReceive(uint salt)
            => new((byte)MaxPacketsCount,
                new FrameAndFlowPart { Frame = 0x03, Flow = 0x00 }, MaxPacketsCount, 0, salt);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameResponse CreateIWMResponseReadyToReceiveNoSalt()
            => CreateIWMResponseReadyToReceive(DefaultNoSalt);

        /// <summary>
        /// The pause time goes in the slot that the ready and interrupt responses fill with 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameResponse CreateIWMResponsePause(byte time, uint salt)
            => new((byte)MaxPacketsCount, new FrameAndFlowPart { Frame = 0x03, Flow = 0x01 }, MaxPacketsCount, time, salt);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameResponse CreateIWMResponseInterrupt()
            => new((byte)MaxPacketsCount, new FrameAndFlowPart { Frame = 0x03, Flow = 0x02 }, MaxPacketsCount, 0, DefaultNoSalt);

        /// <summary>
        /// frameIndex is cast to byte, so indexes wrap past 255; for example, index 256 is written
        /// as Count 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IWMFrameData CreateIWMData(int frameIndex, ReadOnlySpan<byte> bytes)
            => new(new IWMFrameDataOnlyPreambuleAndFrame((byte)MaxPacketsCount, new FrameAndCountPart { Frame = 0x02, Count = (byte)frameIndex }), bytes);
    }
}
