/*
 * Sends a set-filter command to the device and waits for the filter the device reports back. One
 * completion source is shared by handlers for the parser's filter and error events, the
 * connection's status event, and the timeout or cancellation registration. Each handler uses
 * TrySetResult, so the first to fire decides the outcome and later ones are ignored. Handlers are
 * attached before the command is written so an early reply is not lost, and detached in finally on
 * every exit path.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

internal sealed class SetFilterCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger logger;

    public SetFilterCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    /// <summary>
    /// Returns the filter the device reports, or a failed result from an error, a connection
    /// change, the timeout or cancellation; the reply is never compared with the requested filter.
    /// </summary>
    public async ValueTask<Result<FilterDescription>> ExecuteAsync(FilterDescription filterDescription, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Already-cancelled calls return before subscribing or sending anything.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<FilterDescription>(cancellationToken);
        }

        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // RunContinuationsAsynchronously keeps the awaiting code off the event-raising thread when
        // a handler completes the task.
        var taskCompletionSource = new TaskCompletionSource<Result<FilterDescription>>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Send, Filter, Cmd and Unkown fall through to the generic message; None shares Mode's
        // value, so it reads as an invalid mode.
        void OnError(EventsParser sender, ErrorStatus status)
        {
            if (status == ErrorStatus.BufferRx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device RX buffer overflow on device"));
            }
            else if (status == ErrorStatus.BufferTx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device TX buffer overflow on device"));
            }
            else if (status == ErrorStatus.Speed)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unable to set speed on device"));
            }
            else if (status == ErrorStatus.Mode)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Invalid device mode"));
            }
            else
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unexprected error: " + status.ToString()));
            }
        }

        // Other connection states leave the wait running.
        void OnDisconnected(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Disconnected while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.LostConnection)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Lost connection while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.InvalidComPort)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device stuck in invalid state while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.NotConnected)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unable to find device to reques new CAN bus speed"));
            }
        }

        void OnFilterReceived(EventsParser sender, FilterDescription filter)
        {
            taskCompletionSource.TrySetResult(Result.Ok(filter));
        }

        try
        {
            communication.ConnectionStatusChanged += OnDisconnected;
            eventsParser.FilterReceived += OnFilterReceived;
            eventsParser.ErrorStatusReceived += OnError;

            // The timer starts before the write, so writing time counts toward the timeout.
            linkedCts.CancelAfter(timeout);

            // Timeout and caller cancellation both resolve the task as cancelled rather than
            // throwing; the registration is disposed when the try block exits.
            using var _ = linkedCts.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled<FilterDescription>()));

            using var commandBuffer = PooledBuffer.Get(32);
            // The builder writes into the 32-byte pooled buffer and returns how many bytes it
            // used.
            var commandLen = CommandBuilder.BuildSetFilterCommand(commandBuffer.AsSpan(), filterDescription);

            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(commandBuffer.AsSpan()));
            // Only commandLen bytes are sent, and the linked token lets the timeout abort the
            // write too.
            var writeResult = await communication.WriteAsync(commandBuffer.AsMemory()[..commandLen], linkedCts.Token).FreeContext();
            if (writeResult.IsFailed)
            {
                return Result.Error<FilterDescription>(writeResult.Exception);
            }

            return await taskCompletionSource.Task;
        }
        finally
        {
            eventsParser.ErrorStatusReceived -= OnError;
            eventsParser.FilterReceived -= OnFilterReceived;
            communication.ConnectionStatusChanged -= OnDisconnected;
        }
    }
}
