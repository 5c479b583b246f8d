/*
 * Checks that the device answers by sending a predefined empty CAN frame and waiting for its ready
 * status. ExecuteAsync wires local handlers for connection changes, device errors and the ready
 * event to one shared TaskCompletionSource. It then writes the frame from a pooled buffer and
 * returns the first outcome. The write is awaited first and a failure from it is returned
 * directly; the timeout starts only after that. Handlers are removed in finally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

internal class CanTestMessageCommand
{
    private readonly IAsyncCommunication         communication;
    /// <summary>
    /// May be null; every log call is null-conditional.
    /// </summary>
    private readonly ILogger                     logger;
    private readonly EventsParser                eventsParser;

    public CanTestMessageCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.logger        = logger;
        this.eventsParser  = eventsParser;
    }

    public async ValueTask<Result> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before anything is attached or sent.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // Only the first outcome is kept; later TrySetResult calls are ignored.
        var taskCompletionSource = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnCommunicationStateChanged(IAsyncCommunication sender, ConnectionState state)
        {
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

        void OnReadyStatusReceived(EventsParser sender)
        {
            // The ready event is the only path to an Ok result.
            taskCompletionSource.TrySetResult(Result.Ok());
        }
        try
        {
            // Subscribed before the write, so a reply arriving during the send is caught.
            communication.ConnectionStatusChanged += OnCommunicationStateChanged;
            eventsParser.ErrorStatusReceived      += OnErrorOccurred;
            eventsParser.ReadyStatusReceived      += OnReadyStatusReceived;

            using var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled()));
            using var pooledBuffer = PooledBuffer.Get(StmCanFrame.Size);

            var emptyMessage = CanFramePredefined.EmptyMessage();
            var emptyMessageBytes = CanFramePredefined.FrameAsBytes(ref emptyMessage);
            // CopyTo throws if the frame bytes are longer than the rented span.
            emptyMessageBytes.CopyTo(pooledBuffer.AsSpan());
            logger?.ZeroLogInformation("Send empty CAN-packet: {0}", Convert.ToHexString(pooledBuffer.AsSpan()));
            // The write gets the linked token, but no timeout is armed yet, so only the caller can
            // cancel it at this point.
            var sendCanFrameTask = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token);
            // A failed write Result is returned as is, and no reply is awaited.
            if(sendCanFrameTask.IsFailed)
                return sendCanFrameTask;
            // The timeout measures only the wait for the reply. TimeSpan.Zero cancels almost at
            // once, so the result is Cancelled unless a status already arrived during the write.
            cancellationTokenSource.CancelAfter(timeout);
            return await taskCompletionSource.Task;
        }
        finally
        {
            // Handlers are detached on every exit path, including the early return after a failed
            // write.
            eventsParser.ReadyStatusReceived -= OnReadyStatusReceived;
            eventsParser.ErrorStatusReceived -= OnErrorOccurred;
            communication.ConnectionStatusChanged -= OnCommunicationStateChanged;
        }
    }
}
