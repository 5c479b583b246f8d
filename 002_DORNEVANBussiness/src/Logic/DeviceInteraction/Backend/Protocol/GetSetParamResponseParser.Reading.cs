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
}
