/*
 * Span counterpart of the memory packetizer, cutting a ReadOnlySpan into fixed-size packets for
 * foreach. Both the packetizer and its packets are ref structs, so they cannot be stored on the
 * heap or held across an await.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common.Buffers;


[StructLayout(LayoutKind.Auto)]
public readonly ref struct ReadOnlySpanPacket<T>
{
  public readonly ReadOnlySpan<T> Data;
  public readonly int Index;

  public int Size
    => Data.Length;

  public ReadOnlySpanPacket()
  {
    Data = ReadOnlySpan<T>.Empty;
    Index = 0;
  }

  public ReadOnlySpanPacket(
      ReadOnlySpan<T> data,
      int index)
  {
    Data = data;
    Index = index;
  }

  public static implicit operator ReadOnlySpan<T>(ReadOnlySpanPacket<T> self)
    => self.Data;
}


[StructLayout(LayoutKind.Auto)]
public ref struct ReadOnlySpanPacketizer<T>
{
  private readonly ReadOnlySpan<T> span;

  private readonly int packetSize;

  private int start;

  private int end;

  private int currentIndex;

  /// <summary>
  /// Rounds up: 9 items with packetSize 4 give 3 packets, the last holding 1.
  /// </summary>
  public readonly int Count
    => (span.Length / packetSize) + ((span.Length % packetSize) > 0 ? 1 : 0);

  public ReadOnlySpanPacketizer(
      ReadOnlySpan<T> span,
      int packetSize)
  {
    start = 0;
    end = 0;
    currentIndex = 0;
    this.span = span;
    this.packetSize = packetSize;
  }

  /// <summary>
  /// foreach works on the returned copy; this instance's position does not move.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public readonly ReadOnlySpanPacketizer<T> GetEnumerator()
      => this;

  public bool MoveNext()
  {
    var i = end;
    var memSize = span.Length;
    if (i < memSize)
    {
      var available = memSize - i;

      start = i;

      // Proceed to the next packet
      if (available >= packetSize)
      {
        end = i + packetSize;
      }
      else
      {
        end = i + available;
      }

      ++currentIndex;

      return true;
    }

    return false;
  }

  /// <summary>
  /// Before the first MoveNext, start and end are 0, giving an empty packet with Index 0;
  /// afterwards Index starts at 1.
  /// </summary>
  public readonly ReadOnlySpanPacket<T> Current
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => new(span[start..end], currentIndex);
  }
}
