/*
 * Splits a UART byte stream into frames ended by a zero byte, unstuffs each frame and hands it to
 * every reply filter that accepts it. Bytes of an unfinished frame stay in a growing raw buffer
 * between calls, tracked by rawDataPosition, so one frame may span many reads. One spin lock
 * guards the buffers and the position for both ReceiveData and Clear, and the filters run while it
 * is held.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Transport;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;

/// <summary>
/// Represents a stuffed data stream for uart peripherals
/// </summary>
internal sealed class UARTStuffedDataStream : IStuffedDataStream
{
    /// <summary>
    /// A zero byte marks the end of a frame and is never stored in the raw buffer.
    /// </summary>
    private const byte ZeroByteSentinelValue = 0;
    /// <summary>
    /// A frame with fewer raw bytes than this before its zero byte is dropped and not unstuffed.
    /// </summary>
    private const int MinimalCommandReplyLength = 3;
    private const int GrowLength = 2048;
    private const int UnstuffedGrowLength = 4096;

    private readonly IReadOnlyList<IReplyFilter> filters;
    private readonly ILogger logger;

    /// <summary>
    /// SpinLock is a mutable struct, so it is kept in a non-readonly field; true turns on thread
    /// owner tracking.
    /// </summary>
    private SpinLock gate = new(true);
    private byte[]? unstuffedDataBlock;
    private byte[]? inputData;
    private int rawDataPosition;

    /// <summary>
    /// Initializes new instance of <see cref="UARTStuffedDataStream"/>
    /// </summary>
    public UARTStuffedDataStream(IReadOnlyList<IReplyFilter> filters, ILogger logger)
    {
        this.filters = filters;
        this.logger = logger;
    }

    /// <inheritdoc />
    public void Clear()
    {
        using var _ = gate.ScopedLock();
        ClearNoLock();
    }

    /// <inheritdoc />
    public void ReceiveData(ReadOnlySpan<byte> bytesRead)
    {
        if (bytesRead.IsEmpty)
        {
            return;
        }

        using var _ = gate.ScopedLock();
        ReceiveDataNoLock(bytesRead);
    }

    /// <summary>
    /// Zeroes both buffers and restarts at position zero but keeps their capacity, so any partial
    /// frame in progress is lost.
    /// </summary>
    private void ClearNoLock()
    {
        if (inputData != null)
        {
            Array.Clear(inputData);
        }

        if (unstuffedDataBlock != null)
        {
            Array.Clear(unstuffedDataBlock);
        }

        rawDataPosition = 0;
    }

    private void ReceiveDataNoLock(ReadOnlySpan<byte> bytesRead)
    {
        int length = bytesRead.Length;
        Grow(bytesRead);
        Span<byte> rawInputBuffer = inputData.AsSpan();

        for (var i = 0; i < length; i++)
        {
            if (bytesRead[i] == ZeroByteSentinelValue)
            {
                if (rawDataPosition >= MinimalCommandReplyLength)
                {
                    Span<byte> unstuffedBuffer = unstuffedDataBlock.AsSpan();
                    int unstuffedSize = CuckooStuffing.Unstuff(unstuffedBuffer, rawInputBuffer.Slice(0, rawDataPosition));

                    Span<byte> buff = unstuffedBuffer.Slice(0, unstuffedSize);
                    rawDataPosition = 0;

                    // The payload is copied out because the unstuffed block is reused for the next
                    // frame.
                    byte[] requestPayload = GC.AllocateUninitializedArray<byte>(buff.Length);
                    buff.CopyTo(requestPayload);
                    DeviceResponseReceived(new DeviceData(requestPayload));
                }
                else
                {
                    rawDataPosition = 0;
                }

                continue;
            }

            rawInputBuffer[rawDataPosition++] = bytesRead[i];
        }
    }

    private void DeviceResponseReceived(DeviceData response)
    {
        foreach (IReplyFilter filter in filters)
        {
            if (filter.Applicable(response))
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.ZeroLogDebug("[{1}] Received: {0}", response.Hex, filter.Name);
                }

                filter.Process(response);
            }
        }
    }

    /// <summary>
    /// Runs before any byte of the chunk is written, so the raw buffer has room for the pending
    /// bytes plus the whole chunk. Example: a first call with 10 bytes and no buffers gives 10
    /// &gt;= 0, so the raw buffer becomes max(0 + 2048, 11) = 2048 and the unstuffed one max(0 +
    /// 4096, 2048) = 4096; after any resize the unstuffed block is at least as long as the raw one.
    /// </summary>
    private void Grow(ReadOnlySpan<byte> eventData)
    {
        int eventDataLength = eventData.Length;
        int inputDataLength = inputData?.Length ?? 0;
        int unstuffedLength = unstuffedDataBlock?.Length ?? 0;

        if (eventDataLength + rawDataPosition >= inputDataLength)
        {
            int requiredLength = eventDataLength + rawDataPosition + 1;
            int NewInputBlockSize = Math.Max(inputDataLength + GrowLength, requiredLength);
            int NewUnstuffedBlockSize = Math.Max(unstuffedLength + UnstuffedGrowLength, NewInputBlockSize);

            Array.Resize(ref inputData, NewInputBlockSize);
            Array.Resize(ref unstuffedDataBlock, NewUnstuffedBlockSize);
        }
    }
}
