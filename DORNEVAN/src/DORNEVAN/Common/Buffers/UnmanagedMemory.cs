/*
 * Owns a block of native memory allocated with 16-byte alignment and exposes it as byte spans. A
 * zero length or empty source leaves the buffer default with a null pointer. Copies of the struct
 * share one pointer, so only one copy may call Dispose, after which every span over the block is
 * invalid.
 */
using CommunityToolkit.HighPerformance.Buffers;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.MemoryMarshal;

namespace DORNEVAN.Common.Buffers
{
  [StructLayout(LayoutKind.Auto)]
  [DebuggerDisplay("byte[{Length}]")]
  public readonly unsafe struct UnmanagedBuffer : IDisposable
  {
    private readonly void* ptr;

    private readonly int length;

    public bool IsEmpty
    {
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      get => length == 0;
    }

    public int Length
    {
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      get => length;
    }

    public IntPtr Pointer
    {
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      get => ptr == (void*)IntPtr.Zero ? IntPtr.Zero : (nint)ptr;
    }

    public UnmanagedBuffer(int length)
    {
      if (length == 0)
      {
        this = default;
        return;
      }
      // NativeMemory.AlignedAlloc leaves the contents uninitialized, so the bytes must be written
      // before they are read.
      ptr = NativeMemory.AlignedAlloc((nuint)length, alignment: 16u);
      this.length = length;
    }

    public UnmanagedBuffer(ReadOnlySpan<byte> source)
    {
      if (source.IsEmpty)
      {
        this = default;
        return;
      }

      // Length is set only after the allocation returns, then the source bytes are copied into the
      // new block through a span over it.
      length = 0;
      ptr = NativeMemory.AlignedAlloc((nuint)source.Length, alignment: 16u);
      length = source.Length;
      ref var destination = ref Unsafe.AsRef<byte>(ptr);
      var destinationSpan = CreateSpan(ref destination, length);
      source.CopyTo(destinationSpan);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Dispose()
    {
      // AlignedFree ignores a null pointer, so disposing an empty buffer does nothing.
      NativeMemory.AlignedFree(ptr);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Span<byte> AsSpan()
        => CreateSpan(ref Unsafe.AsRef<byte>(ptr), length);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Span<byte> AsSpan(int start)
      => AsSpan().Slice(start);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Span<byte> AsSpan(int start, int length)
        => AsSpan().Slice(start, length);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ReadOnlySpan<byte> AsReadOnlySpan()
        => CreateReadOnlySpan(in Unsafe.AsRef<byte>(ptr), length);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ReadOnlySpan<byte> AsReadOnlySpan(int start)
      => AsReadOnlySpan().Slice(start);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ReadOnlySpan<byte> AsReadOnlySpan(int start, int length)
      => AsReadOnlySpan().Slice(start, length);
  }

  #region IEqualityComparer
  /// <summary>
  /// UnmanagedBuffer overrides neither Equals nor GetHashCode, so this comparer uses the inherited
  /// value-type comparison of pointer and length, not of the bytes.
  /// </summary>
  public sealed class UnmanagedMemoryEqualityComparer : IEqualityComparer<UnmanagedBuffer>
  {
    public bool Equals(UnmanagedBuffer x, UnmanagedBuffer y)
        => x.Equals(y);

    public int GetHashCode([DisallowNull] UnmanagedBuffer obj)
        => obj.GetHashCode();
  }

  #endregion IEqualityComparer
}
