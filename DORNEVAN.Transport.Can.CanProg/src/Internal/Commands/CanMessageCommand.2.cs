/*
 * Sends one CAN frame to the device as a fixed binary record and reports a failure seen while it
 * is in flight. ExecuteAsync attaches local handlers to connection-state changes and parser error
 * events. Each of these settles one shared TaskCompletionSource, and a timeout or caller
 * cancellation settles it too. WriteCommandTo fills a pooled buffer that is then written, and the
 * returned Result comes from ValueTaskEx.WhenAny over the write and that status task. Handlers are
 * removed in finally.
 */
using System;
using System.Buffers.Binary;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

internal class CanMessageCommand
{
    private readonly IAsyncCommunication         communication;
    /// <summary>
    /// May be null; every log call goes through the null-conditional operator.
    /// </summary>
    private readonly ILogger                     logger;
    private readonly EventsParser                eventsParser;

    public CanMessageCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.logger        = logger;
        this.eventsParser  = eventsParser;
    }

    public async ValueTask<Result> ExecuteAsync(StmCanFrame canFrame, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before any handler is attached or any byte is sent.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // The first outcome wins and later TrySetResult calls are ignored; asynchronous
        // continuations keep the thread raising a device event from running the awaiting code
        // inline.
        var taskCompletionSource = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnCommunicationStateChanged(IAsyncCommunication sender, ConnectionState state)
        {
            // Only these four states end the wait; any other state change is ignored.
            switch (state)
            {
                case ConnectionState.DisconnectedFromDevice:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Disconnected while sending CAN message"));
                    break;
                case ConnectionState.ConnectionLost:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Lost connection while sending CAN message"));
                    break;
                case ConnectionState.Inoperative:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Device stuck in invalid state while sending CAN message"));
                    break;
                case ConnectionState.ConnectionFailure:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Unable to find device to send CAN message"));
                    break;
            }
        }
        void OnErrorOccurred(EventsParser sender, ErrorStatus status)
        {
            switch (status)
            {
                case ErrorStatus.BufferRx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Device RX buffer overflow on device"));
                    break;
                case ErrorStatus.BufferTx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Device TX buffer overflow on device"));
                    break;
                case ErrorStatus.Send:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Unable to send CAN message"));
                    break;
                case ErrorStatus.Mode:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Invalid device mode"));
                    break;
                default:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation("Unexprected error: " + status));
                    break;
            }
        }

        try
        {
            // Handlers attach before the write, so a failure reported while the frame is still
            // being sent is not missed.
            communication.ConnectionStatusChanged += OnCommunicationStateChanged;
            eventsParser.ErrorStatusReceived      += OnErrorOccurred;

            // A zero timeout sets no time limit at all.
            if (!timeout.Equals(TimeSpan.Zero))
            {
                cancellationTokenSource.CancelAfter(timeout);
            }

            using var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled()));
            using var pooledBuffer = PooledBuffer.Get(StmCanFrame.Size);
            WriteCommandTo(pooledBuffer, ref canFrame);
            logger?.ZeroLogInformation("Sending CAN-packet: {0}", Convert.ToHexString(pooledBuffer.AsSpan()));
            // The write gets the caller's token, not the linked one, so a timeout settles the
            // status task without cancelling the write.
            var sendCanFrameTask   = communication.WriteAsync(pooledBuffer.AsMemory(), cancellationToken);
            // No success event is subscribed, so this task completes only on an error, a
            // connection change, a timeout or cancellation.
            var statusCompletionTask = new ValueTask(taskCompletionSource.Task);
            // The Result handed back is Item2 of the pair that ValueTaskEx.WhenAny returns.
            return (await ValueTaskEx.WhenAny(sendCanFrameTask, statusCompletionTask)).Item2;
        }
        finally
        {
            eventsParser.ErrorStatusReceived -= OnErrorOccurred;
            communication.ConnectionStatusChanged -= OnCommunicationStateChanged;
        }
    }
    /// <summary>
    /// Lays the frame out in 28 little-endian bytes: Id at offset 0, ExtendedId at 4, IdentityType
    /// at 8, FrameType at 12, Length at 16 and the 8-byte Buffer at 20, so Id 0x123 becomes 23 01
    /// 00 00. A span shorter than 28 bytes makes Slice throw.
    /// </summary>
    internal static void WriteCommandTo(PooledBuffer pooledBuffer, ref StmCanFrame canFrame)
    {
        var buffer = pooledBuffer.AsSpan();

        BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(0, 4),   canFrame.Id);
        BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(4, 4),   canFrame.ExtendedId);
        BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(8, 4),   canFrame.IdentityType);
        BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(12, 4),  canFrame.FrameType);
        BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(16, 4),  canFrame.Length);
        BinaryPrimitives.WriteUInt64LittleEndian(buffer.Slice(20, 8),  canFrame.Buffer);
    }
}
