/*
 * Splits a stream of byte chunks into zero-terminated frames and unstuffs each frame. Non-zero
 * bytes go into a pooled input buffer that is kept between calls, so one frame may span several
 * chunks. A zero byte ends the frame; if at least three bytes were gathered, they are unstuffed
 * into a second pooled buffer and returned as a new array. Each call stops after the first
 * completed frame, so callers must pass the unconsumed tail of the chunk back in. Dispose returns
 * both buffers to the pool, and decoding after that throws.
 */
#nullable enable

using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Threading;
using CommunityToolkit.HighPerformance;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class DecodingLogic: IDisposable
{
    private const byte ZeroByteSentinelValue = default(byte);
    private const int MinimalCommandReplyLength = 3; // first byte - length = 3; then 2 bytes - crc; then any data
    /// <summary>
    /// Size of the first rented input buffer and the minimum step by which it grows.
    /// </summary>
    private const int GrowLength = 2048;

    private const int UnstuffedGrowLength = 4096;


    private readonly ArrayPool<byte> memoryPool;

    /// <summary>
    /// Target for unstuffed output, reused by every frame, so each result is copied out before it
    /// is returned.
    /// </summary>
    private byte[] unstuffedDataBlock;
    private byte[] inputData;

    /// <summary>
    /// Number of bytes gathered for the frame in progress. It is kept between calls and reset to 0
    /// at each zero byte.
    /// </summary>
    private int rawDataPosition;

    private volatile int isDisposed;
    public bool IsDisposed
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.isDisposed != 0;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set { _ = Interlocked.CompareExchange(ref this.isDisposed, value ? 1 : 0, !value ? 1 : 0); }
    }

    private object gate = new object();

    public DecodingLogic(ArrayPool<byte> memoryPool)
    {
        this.memoryPool = memoryPool;

        this.inputData = memoryPool.Rent(GrowLength);
        this.unstuffedDataBlock = memoryPool.Rent(UnstuffedGrowLength);
    }

    /// <summary>
    /// Returns at most one frame per call; consumed tells how many bytes were taken, so the caller
    /// passes the rest of the chunk again.
    /// </summary>
    public DecodingResult DecodeBytes(ReadOnlySpan<byte> eventData, out int consumed)
    {
        // Set to the whole chunk up front, which is what the caller sees when no frame completes
        // in this chunk.
        consumed = eventData.Length;

        if (this.IsDisposed)
            throw new ObjectDisposedException(nameof(StuffedRepliesDecoder));

        if (eventData.IsEmpty)
            return DecodingResult.Default;

        var length = eventData.Length;

        // Without this, the write below would throw IndexOutOfRangeException once the buffered
        // bytes plus this chunk outgrow the input buffer.
        GrowBuffers(eventData);

        var input = this.inputData.AsSpan();

        for (var i = 0; i < length; i++)
        {
            var data = eventData[i];

            if (data == ZeroByteSentinelValue)
            {
                var count = this.rawDataPosition;
                // Shorter runs are dropped. For bytes 07 00 the count is 1, so 07 is discarded. A
                // zero directly after another zero (count 0) only resets.
                if (count >= MinimalCommandReplyLength)
                {
                    var output = this.unstuffedDataBlock.AsSpan();
                    var unstuffedLength = CuckooStuffing.Unstuff(output, input[..count]);
                    var result = output[..unstuffedLength];

                    this.rawDataPosition = 0;
                    // The count includes the zero byte. For the chunk 05 01 02 00 09 it is 4,
                    // which leaves 09 for the next call; ToArray copies the frame because the
                    // unstuffed buffer is overwritten by the next frame.
                    consumed = i + 1;

                    return new DecodingResult(result.ToArray());
                }

                this.rawDataPosition = 0;
                continue;
            }

            input[this.rawDataPosition++] = data;
        }

        return DecodingResult.Default;
    }

    public void Dispose()
    {
        if (this.IsDisposed)
            return;
        OnDisposed(disposing: true);
        this.IsDisposed = true;
    }

    private void OnDisposed(bool disposing)
    {
        // clearArray wipes the received bytes before the arrays go back to the pool.
        this.memoryPool.Return(this.unstuffedDataBlock, clearArray: true);
        this.memoryPool.Return(this.inputData, clearArray: true);
    }

    /// <summary>
    /// Grows by at least one fixed step, and further when the incoming chunk needs more room, so
    /// the write loop stays in range.
    /// </summary>
    private void GrowBuffers(ReadOnlySpan<byte> eventData)
    {
        var length = eventData.Length;
        lock (this.gate)
        {
            var inputLength = this.inputData.Length;
            var unstuffedLength = this.unstuffedDataBlock.Length;

            // The >= test keeps at least one spare slot. Example: a 2048-byte input with 100 bytes
            // buffered and 3000 incoming gives 3100 >= 2048, so the new input size is max(4096,
            // 3101) = 4096. The output buffer grows by twice that growth: 4096 + 2048*2 = 8192, if
            // the pool first returned exactly 4096.
            if (length + this.rawDataPosition >= inputLength)
            {
                var newInLength = Math.Max(inputLength + GrowLength, length + this.rawDataPosition + 1);
                var newOutLength = unstuffedLength + (newInLength - inputLength) * 2;

                // Resize from CommunityToolkit.HighPerformance rents a larger array, copies the
                // existing contents and returns the old array, so a partial frame that is already
                // buffered survives the growth.
                this.memoryPool.Resize(ref this.inputData, newInLength);
                this.memoryPool.Resize(ref this.unstuffedDataBlock, newOutLength);
            }
        }
    }
}
