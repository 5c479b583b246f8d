using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Transport.Can.CanProg.IWM
{
    /// <summary>
    /// Frame kind, the high nibble of the byte after the preamble.
    /// </summary>
    internal enum IWMFrameKind : byte
    {
        Head = 1,
        Data = 2,
        Response = 3
    }

    /// <summary>
    /// Flow kind, the low nibble of a response (flow-control) frame's second byte.
    /// </summary>
    internal enum IWMFrameResponseFlowKind : byte
    {
        ReadyToReceive = 0,
        Pause = 1,
        Interrupt = 2
    }

    /// <summary>
    /// Two bytes: frame kind in the high nibble of the first, then a 12-bit message size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FrameAndSizePart
    {
        private byte high;
        private byte low;

        public byte Frame
        {
            readonly get => (byte)(high >> 4);
            set => high = (byte)((value << 4) | (high & 0x0F));
        }

        public ushort Size
        {
            readonly get => (ushort)(((high & 0x0F) << 8) | low);
            set
            {
                high = (byte)((high & 0xF0) | ((value >> 8) & 0x0F));
                low = (byte)value;
            }
        }
    }

    /// <summary>
    /// One byte: frame kind in the high nibble, the data frame's index in the low nibble.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FrameAndCountPart
    {
        private byte value;

        public byte Frame
        {
            readonly get => (byte)(value >> 4);
            set => this.value = (byte)((value << 4) | (this.value & 0x0F));
        }

        public byte Count
        {
            readonly get => (byte)(value & 0x0F);
            set => this.value = (byte)((this.value & 0xF0) | (value & 0x0F));
        }
    }

    /// <summary>
    /// One byte: frame kind in the high nibble, flow kind in the low nibble.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FrameAndFlowPart
    {
        private byte value;

        public byte Frame
        {
            readonly get => (byte)(value >> 4);
            set => this.value = (byte)((value << 4) | (this.value & 0x0F));
        }

        public byte Flow
        {
            readonly get => (byte)(value & 0x0F);
            set => this.value = (byte)((this.value & 0xF0) | (value & 0x0F));
        }
    }

    /// <summary>
    /// Flow-control frame: preamble, frame/flow, packets allowed, pause time, salt (8 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IWMFrameResponse
    {
        public byte Preambule;
        public FrameAndFlowPart FrameAndFlow;
        public byte Size;
        public byte Time;
        public uint Salt;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly bool IsFrame(FrameDefinition frame) => FrameAndFlow.Frame == (byte)frame;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly bool IsFlow(FrameResponseState flow) => FrameAndFlow.Flow == (byte)flow;
    }

    [InlineArray(6)]
    internal struct IWMFrameUserData
    {
        private byte element;
    }

    /// <summary>
    /// Data frame: preamble, frame/index, then up to six user bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IWMFrameData
    {
        public IWMFrameDataOnlyPreambuleAndFrame PreambuleAndFrame;
        public IWMFrameUserData UserData;

        [UnscopedRef]
        public Span<byte> UserBytes => UserData;
    }

    internal struct IWMFramePartPreambuleOnly
    {
        public byte Preambule;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public readonly bool IsValidPreambule() => Preambule == 0xFF;
    }
}
