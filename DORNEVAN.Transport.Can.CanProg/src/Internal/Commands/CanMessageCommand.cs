/*
 * Sends one CAN frame to the device and reports how the send ended. ExecuteAsync packs the frame
 * into a pooled buffer with WriteToPooledBuffer and starts the write. It then races that write
 * against a result that connection-state events, device error statuses or cancellation can settle.
 * Both event handlers are attached only for one call and removed in the finally block. When an
 * event or cancellation settles first, the write is cancelled and awaited before returning, so the
 * pooled buffer is not released while the write is still pending.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;
using System;
using System.Buffers.Binary;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

/// <summary>
/// Sends one CAN frame and returns when the write ends or, after a connection change, device error
/// or cancellation settles the result, once the cancelled write has ended.
/// </summary>
internal class CanMessageCommand
{
    private readonly IAsyncCommunication communication;
    /// <summary>
    /// Raises device error statuses, which ExecuteAsync watches only while one send is in flight.
    /// </summary>
    private readonly EventsParser eventsParser;
    private readonly ILogger? logger;

    public CanMessageCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    public async ValueTask<Result> ExecuteAsync(StmCanFrame canFrame, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Returns before any subscription or buffer rent, so a call that is already cancelled
        // writes nothing.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // One token joins the caller's token, the optional timeout and the internal cancel issued
        // after a lost race, so each of them stops the write the same way.
        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationToken.None);
        // Continuations run asynchronously, so code awaiting the result does not run inline on the
        // thread that raises a device event.
        var taskCompletionSource = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);

        // Only the four failure states settle the result; any other state is ignored and the send
        // keeps waiting. TrySetResult keeps only the first settlement, so later events cannot
        // overwrite it.
        void OnConnectionStatusChanged(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Disconnected while sending CAN message"));
            }
            else if (state == ConnectionState.ConnectionFailed)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Lost connection while sending CAN message"));
            }
            else if (state == ConnectionState.InvalidState)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Device stuck in invalid state while sending CAN message"));
            }
            else if (state == ConnectionState.NotFound)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Unable to find device to send CAN message"));
            }
        }

        // Every error status fails the send, including None; values not listed here fall through
        // to a message that names the status.
        void OnErrorStatusReceived(EventsParser sender, ErrorStatus status)
        {
            if (status == ErrorStatus.BufferRx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Device RX buffer overflow on device"));
            }
            else if (status == ErrorStatus.BufferTx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Device TX buffer overflow on device"));
            }
            else if (status == ErrorStatus.Send)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Unable to send CAN message"));
            }
            else if (status == ErrorStatus.None)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation("Invalid device mode"));
            }
            else
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation($"Unexprected error: {status}"));
            }
        }

        try
        {
            // Subscribing before the write starts catches events raised while the write is still
            // running.
            communication.ConnectionStatusChanged += OnConnectionStatusChanged;
            eventsParser.ErrorStatusReceived += OnErrorStatusReceived;

            // A zero timeout starts no timer, so the send is bounded only by the caller's token
            // and device events.
            if (!timeout.Equals(TimeSpan.Zero))
            {
                cancellationTokenSource.CancelAfter(timeout);
            }

            // Timeout or caller cancellation settles the race with Cancelled instead of waiting
            // for the write to observe the token.
            using var registration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled()));
            using var pooledBuffer = PooledBuffer.Get(StmCanFrame.Size);

            // The frame is serialized in the 28-byte little-endian layout that WriteToPooledBuffer
            // defines.
            WriteToPooledBuffer(pooledBuffer, ref canFrame);

            logger?.ZeroLogInformation("Sending CAN-packet: {0}", Convert.ToHexString(pooledBuffer.AsSpan()));

            // The write receives the linked token, so the timeout also stops a write that is
            // blocked.
            var writeAsyncTask = communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token).AsTask();
            var parserTask = taskCompletionSource.Task;

            // Whichever task finishes first decides the result: the write's own Result, or the
            // settled failure or cancellation.
            var winner = await Task.WhenAny(writeAsyncTask, parserTask);

            // The pooled buffer must outlive the write, so a pending write is cancelled and awaited.
            if (winner != writeAsyncTask)
            {
                // Cancelling ends the pending write promptly, so awaiting it below does not hold
                // the call open.
                cancellationTokenSource.Cancel();
                try
                {
                    await writeAsyncTask;
                }
                catch (Exception)
                {
                    // The settled result is returned regardless of how the write ends.
                }
            }

            // Both tasks are complete at this point; when the write won, its Result is returned
            // unchanged.
            return winner.Result;
        }
        finally
        {
            // Removing the handlers in finally also covers exceptions, so a later event cannot
            // reach this finished call.
            eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
            communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }
    }

    /// <summary>
    /// Writes six fields at fixed offsets, ending at byte 28. A span shorter than that makes Slice
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    internal static void WriteToPooledBuffer(PooledBuffer pooledBuffer, ref StmCanFrame canFrame)
    {
        var span = pooledBuffer.AsSpan();

        // Little-endian puts the low byte first: an Id of 0x123 becomes the bytes 23 01 00 00 at
        // offsets 0 to 3.
        BinaryPrimitives.WriteUInt32LittleEndian(span.Slice(0, 4), canFrame.Id);
        BinaryPrimitives.WriteUInt32LittleEndian(span.Slice(4, 4), canFrame.ExtendedId);
        BinaryPrimitives.WriteUInt32LittleEndian(span.Slice(8, 4), canFrame.IdentityType);
        BinaryPrimitives.WriteUInt32LittleEndian(span.Slice(12, 4), canFrame.FrameType);
        BinaryPrimitives.WriteUInt32LittleEndian(span.Slice(16, 4), canFrame.Length);
        // The eight payload bytes go in as one UInt64, so the payload's least significant byte
        // lands at offset 20.
        BinaryPrimitives.WriteUInt64LittleEndian(span.Slice(20, 8), canFrame.Buffer);
    }
}
