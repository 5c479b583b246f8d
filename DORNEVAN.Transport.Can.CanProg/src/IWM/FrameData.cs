/*
 * Defines the IWM frame kinds, receiver flow states and protocol version value, plus header
 * structs whose fields follow one another in declaration order. The frame kind is stored in a
 * single byte.
 */
using System.Runtime.InteropServices;

using Author.GlobalConf;

namespace DORNEVAN.Transport.Can.CanProg.IWM
{

    internal enum FrameDefinition : byte
    {
        Request = 1,
        Data = 2,
        Response = 3
    }

    internal enum FrameResponseState
    {
        ReadyToReceive = 0,
        PauseRequest = 1,
        Interrupt = 2
    }

    internal enum IWMVersions : ushort
    {
        // version: 2.0
        Ver20 = 0x200
    }

    /// <summary>
    /// Pack = 1 leaves no padding between fields, so the struct's size is the sum of its field
    /// sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IWMFrameHead
    {
        public byte Preambule;                  // 1 byte
        public FrameAndSizePart FrameAndSize;
        public SourcePart Source;
        public DestinationPart Destination;
        public COMMAND_CODE_TYPE Command;
        public ushort Version;                  // 2 byte
    }

    internal struct IWMFrameDataOnlyPreambuleAndFrame
    {
        public byte Preambule;
        public FrameAndCountPart FrameAndCount;
    }
}
