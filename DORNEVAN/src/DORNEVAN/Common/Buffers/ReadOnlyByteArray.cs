/*
 * Read-only byte wrappers that compare by content, hash with Djb2, and convert to spans, memory,
 * hex, text or structs. ReadOnlyByteArray holds a whole array and ByteArraySlice an ArraySegment
 * window. The extensions build them from arrays or ReadOnlyMemory, reusing an array where
 * possible, and the comparer lets collections key on content.
 */
using CommunityToolkit.HighPerformance.Enumerables;
using System.Linq;
using CommunityToolkit.HighPerformance;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using CommunityToolkit.HighPerformance.Buffers;
using UnmanagedMemory = DORNEVAN.Common.Buffers.UnmanagedBuffer;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace DORNEVAN.Common.Buffers;

[StructLayout(LayoutKind.Auto)]
public readonly struct ReadOnlyByteArray : IEquatable<ReadOnlyByteArray>
{
  /// <summary>
  /// The array is held by reference, so writes made through the caller's original array show
  /// through this wrapper.
  /// </summary>
  private readonly byte[] bytes;

  public int Length
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => bytes.Length;
  }

  public bool IsEmpty
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => Length == 0;
  }

  public static ReadOnlyByteArray Empty
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => empty;
  }
  /// <summary>
  /// Built from null, which the constructor replaces with an empty array; FromSpan, FromHexString
  /// and the extensions return this shared instance for empty input.
  /// </summary>
  private static readonly ReadOnlyByteArray empty = new(bytes: null);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ReadOnlyByteArray FromStructure<T>(in T structure)
      where T : struct
  {
    // The byte count is the struct's size, e.g. 4 for an int, and the bytes are written in the
    // machine's native byte order.
    var capacity = Unsafe.SizeOf<T>();
    var raw = new byte[capacity];
    var dest = raw.AsSpan();
    MemoryMarshal.Write(dest, in structure);

    return new(raw);
  }

  /// <summary>
  /// Copies the span into a new array, so the result does not alias the caller's memory.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ReadOnlyByteArray FromSpan(ReadOnlySpan<byte> span)
    => span.IsEmpty is false ? new(bytes: [.. span]) : Empty;

  /// <summary>
  /// Null or empty text gives Empty; otherwise two hex characters make one byte, e.g. "0A1B" gives
  /// 0x0A and 0x1B, and invalid text throws FormatException.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ReadOnlyByteArray FromHexString(string hex)
    => string.IsNullOrEmpty(hex) is false ? new(System.Convert.FromHexString(hex)) : Empty;

  /// <summary>
  /// Null becomes an empty array so members that read the array do not meet null; a non-null array
  /// is stored without copying.
  /// </summary>
  public ReadOnlyByteArray(byte[] bytes)
    => this.bytes = bytes ?? [];

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpan<byte> Slice(int start)
    => bytes.AsSpan().Slice(start);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpan<byte> Slice(int start, int length)
    => bytes.AsSpan().Slice(start, length);

  /// <summary>
  /// Returns the first position holding value, or -1 when none does.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public int IndexOf(ref byte value)
    => bytes.AsSpan().IndexOf(value);

  /// <summary>
  /// Compares contents, not identity; GetHashCode hashes the same contents, so equal values hash
  /// alike.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool Equals(ReadOnlyByteArray other)
    => bytes.AsSpan().SequenceEqual(other.bytes);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override bool Equals(object? obj)
    => obj is ReadOnlyByteArray self && Equals(self);

  public byte this[int index]
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => bytes[index];
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static bool operator ==(ReadOnlyByteArray first, ReadOnlyByteArray second)
    => first.Equals(second);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static bool operator !=(ReadOnlyByteArray first, ReadOnlyByteArray second)
    => first.Equals(second) is false;

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override int GetHashCode()
    => bytes.GetDjb2HashCode();

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override string ToString()
    => bytes.ToHexString();

  public ReadOnlySpanTokenizer<byte> Tokenize(byte separator)
    => ToReadOnlySpan().Tokenize(separator);

  /// <summary>
  /// Yields packets of packetSize in order, the last one shorter when Length is not a multiple of
  /// it.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpanPacketizer<byte> Packetize(int packetSize)
    => new(bytes.AsSpan(), packetSize);

  public ReadOnlySpanEnumerable<byte> Enumerate()
    => ToReadOnlySpan().Enumerate();

  public ArraySegment<byte> ToArraySegment()
    => new(bytes);

  /// <summary>
  /// Runs from start to the end: Length 10 and start 4 give a count of 6, and start equal to Length
  /// gives an empty segment.
  /// </summary>
  public ArraySegment<byte> ToArraySegment(int start)
  {
    if (start > Length)
    {
      throw new ArgumentOutOfRangeException(nameof(start));
    }

    int count = Length - start;
    return new(bytes, start, count);
  }

  public ArraySegment<byte> ToArraySegment(int start, int count)
    => new(bytes, start, count);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpan<byte> ToReadOnlySpan()
    => bytes.AsSpan();

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpan<byte> ToReadOnlySpan(int start, int length)
    => bytes.AsSpan(start, length);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlyMemory<byte> ToReadOnlyMemory()
    => bytes.AsMemory();

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlyMemory<byte> ToReadOnlyMemory(int start, int length)
    => bytes.AsMemory(start, length);

  /// <summary>
  /// Reads T from the leading bytes; MemoryMarshal.Read throws when fewer bytes than the size of T
  /// exist and ignores any extra ones.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public T To<T>()
    where T : struct
    => MemoryMarshal.Read<T>(ToReadOnlySpan());

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public T To<T>(int start, int length)
    where T : struct
    => MemoryMarshal.Read<T>(ToReadOnlySpan(start, length));

  /// <summary>
  /// The length check returns false before any byte is written; a longer span receives the bytes at
  /// its start.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool TryCopyTo(Span<byte> span)
  {
    if (span.Length < bytes.Length)
    {
      return false;
    }

    try
    {
      bytes.CopyTo(span);

      return true;
    }

    catch (Exception)
    {
      return false;
    }
  }
  /// <summary>
  /// No length check here: a too-short destination makes CopyTo throw, and the exception is
  /// returned as an error Result instead.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public Result CopyTo(Span<byte> span)
  {
    try
    {
      bytes.CopyTo(span);
      return Result.Ok();
    }
    catch (Exception ex)
    {
      return Result.Error(ex);
    }
  }

  /// <summary>
  /// Returns a fresh copy, so writing to it leaves the wrapped array unchanged.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public byte[] ToArray()
  {
    var dest = new byte[bytes.Length];
    System.Array.Copy(bytes, dest, bytes.Length);

    return dest;
  }

  /// <summary>
  /// A null encoding makes the conditional call yield null, which is reported as
  /// ArgumentNullException.
  /// </summary>
  public string ToEncodedString(Encoding encoding)
  {
    string? result = encoding?.GetString(bytes);

    return result is not null
        ? result
        : throw new ArgumentNullException(nameof(encoding));
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public string ToUTF8String()
    => Encoding.UTF8.GetString(bytes);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public string ToHexString()
    => bytes.ToHexString();
}

/// <summary>
/// Window over a shared array; Slice makes narrower windows over the same array without copying.
/// </summary>
public readonly struct ByteArraySlice
{
  private readonly ArraySegment<byte> bytes;

  public int Length
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => bytes.Count;
  }

  public bool IsEmpty
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => Length == 0;
  }

  public ByteArraySlice(ArraySegment<byte> bytes)
  {
    // A zero-count segment, including a default one with no array, becomes ArraySegment.Empty so
    // Slice and span conversions have an array to work on.
    this.bytes = bytes.Count > 0 ? bytes : ArraySegment<byte>.Empty;
  }

  public byte this[int index]
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => bytes[index];
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArraySlice Slice(int start)
    => new(bytes.Slice(start));

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArraySlice Slice(int start, int length)
    => new(bytes.Slice(start, length));

  /// <summary>
  /// Slices of different arrays, or of different places in one array, are equal when their bytes
  /// match.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool Equals(ByteArraySlice other)
    => bytes.AsSpan().SequenceEqual(other.bytes);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override bool Equals(object? obj)
    => obj is ByteArraySlice other && Equals(other);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static bool operator ==(ByteArraySlice first, ByteArraySlice second)
    => first.Equals(second);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static bool operator !=(ByteArraySlice first, ByteArraySlice second)
    => first.Equals(second) is false;

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override int GetHashCode()
    => bytes.AsSpan().GetDjb2HashCode();

  /// <summary>
  /// Convert.ToHexString writes uppercase digits, two per byte: 0x0A, 0xFF becomes "0AFF".
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override string ToString()
    => Convert.ToHexString(bytes);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpanTokenizer<byte> Tokenize(byte separator)
    => new(bytes.AsSpan(), separator);

  public ReadOnlySpanPacketizer<byte> Packetize(int packetSize)
    => new(bytes.AsSpan(), packetSize);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpanEnumerable<byte> Enumerate()
    => new(bytes.AsSpan());

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ReadOnlySpan<byte> AsReadOnlySpan()
    => bytes.AsSpan();

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool TryCopyTo(Span<byte> span)
  {
    if (span.Length < bytes.Count)
    {
      return false;
    }

    try
    {
      bytes.AsSpan().CopyTo(span);

      return true;
    }

    catch (Exception)
    {
      return false;
    }
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public Result CopyTo(Span<byte> span)
  {
    try
    {
      bytes.AsSpan().CopyTo(span);
      return Result.Ok();
    }
    catch (Exception ex)
    {

      return Result.Error(ex);
    }
  }

  /// <summary>
  /// Copies only the window's bytes, Count of them, into a new array.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public byte[] ToArray()
  {
    var dest = new byte[bytes.Count];
    bytes.CopyTo(dest);

    return dest;
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public string ToHexString()
    => Convert.ToHexString(bytes);
}

public static class ByteArrayWrapperExtensions
{
  /// <summary>
  /// Null maps to Empty; any other array is wrapped without copying.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ReadOnlyByteArray ToReadOnlyByteArray(this byte[] self)
    => self is null ? ReadOnlyByteArray.Empty : new(self);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ByteArraySlice ToByteArraySlice(this byte[] self)
    => self is null ? new ByteArraySlice(ArraySegment<byte>.Empty) : new ByteArraySlice(self);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static ReadOnlyByteArray ToReadOnlyByteArray(this ReadOnlyMemory<byte> self)
  {
    if (self.IsEmpty)
    {
      return ReadOnlyByteArray.Empty;
    }

    // The array is reused, and thus shared, only when the memory covers it exactly from offset 0;
    // memory over four bytes at offset 2 of an 8-byte array, or memory not backed by an array, is
    // copied into a new array instead.
    if (MemoryMarshal.TryGetArray(self, out ArraySegment<byte> segment)
        && segment.Offset == 0
        && segment.Count == segment.Array!.Length)
    {
      return new(segment.Array);
    }

    return new(self.ToArray());
  }
}


/// <summary>
/// Content-based comparer for dictionaries and sets, reached through Instance.
/// </summary>
public sealed class ReadOnlyByteArrayEqualityComparer : IEqualityComparer<ReadOnlyByteArray>, ISingleton<ReadOnlyByteArrayEqualityComparer>
{
  public bool Equals(ReadOnlyByteArray x, ReadOnlyByteArray y)
    => x.Equals(y);

  public int GetHashCode([DisallowNull] ReadOnlyByteArray obj)
    => obj.GetHashCode();

  public static ReadOnlyByteArrayEqualityComparer Instance { get; } = new();
}
