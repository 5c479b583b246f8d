using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

/// <summary>
/// One CAN frame as the adapter exchanges it: 28 bytes little-endian, five 32-bit fields (standard
/// id, extended id, id kind, frame kind, data length) and the eight data bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct StmCanFrame
{
    public const int Size = 28;

    public uint Id;
    public uint ExtendedId;
    public uint IdentityType;
    public uint FrameType;
    public uint Length;
    public ulong Buffer;

    [UnscopedRef]
    public Span<byte> BufferAsSpan => MemoryMarshal.AsBytes(new Span<ulong>(ref Buffer));

    /// <summary>
    /// A standard-id data frame carrying the bytes of <paramref name="data"/> (at most eight).
    /// </summary>
    public static StmCanFrame FromDataStandardFrame<T>(uint id, int length, T data) where T : struct
    {
        var frame = new StmCanFrame
        {
            Id = id,
            IdentityType = (uint)CanIdType.StandardId,
            FrameType = (uint)CanFrameType.DataFrame,
            Length = (uint)length,
        };
        Unsafe.WriteUnaligned(ref Unsafe.As<ulong, byte>(ref frame.Buffer), data);
        return frame;
    }

    [UnscopedRef]
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ref T ToData<T>() where T : struct => ref Unsafe.As<ulong, T>(ref Buffer);

    public override readonly string ToString() => $"{Id:X3} [{Length}] {Convert.ToHexString(MemoryMarshal.AsBytes(new ReadOnlySpan<ulong>(in Buffer)))}";
}
