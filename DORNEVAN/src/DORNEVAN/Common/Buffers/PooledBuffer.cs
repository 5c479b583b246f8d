using System.Buffers;

namespace DORNEVAN.Common.Buffers;

/// <summary>
/// A byte buffer of exactly the requested length rented from the shared array pool; Dispose gives it back.
/// </summary>
public readonly struct PooledBuffer : IDisposable
{
    private readonly byte[] array;
    private readonly int length;

    private PooledBuffer(int length)
    {
        array = ArrayPool<byte>.Shared.Rent(length);
        this.length = length;
    }

    public static PooledBuffer Get(int length) => new(length);

    public int Length => length;

    public ref byte this[int index] => ref AsSpan()[index];

    public Span<byte> AsSpan() => array.AsSpan(0, length);

    public Memory<byte> AsMemory() => array.AsMemory(0, length);

    public void Dispose() => ArrayPool<byte>.Shared.Return(array);
}
