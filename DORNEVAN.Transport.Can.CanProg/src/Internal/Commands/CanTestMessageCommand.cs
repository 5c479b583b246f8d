/*
 * Sends a predefined empty CAN frame and waits for the device to answer with a ready status. The
 * frame comes from CanFramePredefined and is copied into a pooled buffer. ExecuteAsync attaches
 * handlers for connection changes, error statuses and ready statuses, then writes the frame. After
 * a successful write it waits until an event or cancellation settles the result. The timeout is
 * armed only after the write, so it limits only the wait for the reply.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

internal class CanTestMessageCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger? logger;

    public CanTestMessageCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    public async ValueTask<Result> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Returns before subscribing or writing when the caller's token is already cancelled.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Continuations run asynchronously, so awaiting code does not run inside the event
        // raiser's call.
        var taskCompletionSource = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);

        // Connected or other non-failure states are ignored; only these four settle the result as
        // a failure.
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

        // Every error status ends the wait as a failure, None and unlisted values included.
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

        // The ready status is the only event that completes this command successfully.
        void OnReadyStatusReceived(EventsParser sender)
        {
            taskCompletionSource.TrySetResult(Result.Ok());
        }

        try
        {
            communication.ConnectionStatusChanged += OnConnectionStatusChanged;
            eventsParser.ErrorStatusReceived += OnErrorStatusReceived;
            // All three handlers are attached before the write, so a reply that arrives before
            // WriteAsync returns is not lost.
            eventsParser.ReadyStatusReceived += OnReadyStatusReceived;

            // Registered before the write, so caller cancellation during the write also settles
            // the result as Cancelled.
            using var registration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled()));
            using var pooledBuffer = PooledBuffer.Get(StmCanFrame.Size);

            var emptyFrame = CanFramePredefined.EmptyMessage();

            // The bytes of the empty frame overwrite the rented buffer, whose size is
            // StmCanFrame.Size.
            CanFramePredefined.FrameAsBytes(in emptyFrame).CopyTo(pooledBuffer.AsSpan());

            logger?.ZeroLogInformation("Send empty CAN-packet: {0}", Convert.ToHexString(pooledBuffer.AsSpan()));

            var writeResult = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token);

            // A failed write is returned as is and no reply is awaited.
            if (writeResult.IsFailed)
            {
                return writeResult;
            }

            // The timer starts only now, so time spent writing does not count against the reply
            // timeout.
            cancellationTokenSource.CancelAfter(timeout);

            // Completes on ready, on an error or connection failure, or with Cancelled on timeout
            // or caller cancellation, whichever comes first.
            return await taskCompletionSource.Task;
        }
        finally
        {
            // Unsubscribes in reverse order of subscription, on every exit path.
            eventsParser.ReadyStatusReceived -= OnReadyStatusReceived;
            eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
            communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }
    }
}
