using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

/// <summary>
/// Reads a Get/SetParam reply body: byte 0 = access &lt;&lt; 4 | data type, then the value
/// little-endian. An empty body means the parameter does not exist.
/// </summary>
internal readonly ref partial struct GetSetParamResponseParser
{
    public GetSetParamResponseParser(ReadOnlySpan<byte> body)
    {
        dataPtr = ref MemoryMarshal.GetReference(body);
        length = body.Length;
    }

    public ACCESS AccessType
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => length == 0 ? ACCESS.NONE : (ACCESS)(dataPtr >> 4);
    }

    public PARAM_DATA DataType
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => length == 0 ? default : (PARAM_DATA)(dataPtr & 0x0F);
    }

    public byte[] GetBytesLittleEndian()
        => Length == 0 ? [] : MemoryMarshal.CreateReadOnlySpan(ref Unsafe.Add(ref dataPtr, 1), Length).ToArray();

    /// <summary>
    /// The value read as T (little-endian); a shorter value is padded with zero bytes.
    /// </summary>
    public T GetDeserializedData<T>()
    {
        Span<byte> buffer = stackalloc byte[Unsafe.SizeOf<T>()];
        buffer.Clear();
        var value = GetBytesLittleEndian();
        value.AsSpan(0, Math.Min(value.Length, buffer.Length)).CopyTo(buffer);
        return Unsafe.ReadUnaligned<T>(ref MemoryMarshal.GetReference(buffer));
    }
}
