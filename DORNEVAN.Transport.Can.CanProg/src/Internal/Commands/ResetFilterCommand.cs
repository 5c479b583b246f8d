/*
 * Sends the four-byte command "$F0\n" and waits for the device to report a filter. A filter event
 * yields that FilterDescription. An error status or one of four failing connection states yields a
 * failure, and timeout or caller cancellation yields Cancelled. Unlike the speed query, the
 * timeout is armed before the write. As a result, one deadline covers both sending the command and
 * waiting for the reply. The handlers live only for one call and are removed in finally.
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

internal sealed class ResetFilterCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger? logger;

    public ResetFilterCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    public async ValueTask<Result<FilterDescription>> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // An already cancelled token returns at once, before any subscription or write.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<FilterDescription>(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The first of filter, error, connection failure or cancellation sets this; later calls to
        // TrySetResult have no effect.
        var taskCompletionSource = new TaskCompletionSource<Result<FilterDescription>>(TaskCreationOptions.RunContinuationsAsynchronously);

        // Only these four states settle the result; any other state leaves the wait running.
        void OnConnectionStatusChanged(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Disconnected while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.ConnectionFailed)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Lost connection while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.InvalidState)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device stuck in invalid state while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.NotFound)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unable to find device to reques new CAN bus speed"));
            }
        }

        // Every error status ends the request as a failure; unlisted values include the status in
        // the message.
        void OnErrorStatusReceived(EventsParser sender, ErrorStatus status)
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
            else if (status == ErrorStatus.None)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Invalid device mode"));
            }
            else
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>($"Unexprected error: {status}"));
            }
        }

        // The device's filter reply is passed through unchanged as the successful result.
        void OnFilterReceived(EventsParser sender, FilterDescription filter)
        {
            taskCompletionSource.TrySetResult(Result.Ok(filter));
        }

        try
        {
            communication.ConnectionStatusChanged += OnConnectionStatusChanged;
            eventsParser.FilterReceived += OnFilterReceived;
            // Subscribing ahead of the write keeps a reply from being missed if it arrives while
            // the write is still completing.
            eventsParser.ErrorStatusReceived += OnErrorStatusReceived;

            // Armed before the write, so the write and the reply share one deadline; for example,
            // a 500 ms timeout with a 100 ms write leaves 400 ms for the reply.
            cancellationTokenSource.CancelAfter(timeout);

            // When the deadline or the caller's token fires, the result settles as Cancelled.
            using var registration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled<FilterDescription>()));
            using var pooledBuffer = PooledBuffer.Get(4);

            // The command is the four characters '$', 'F', '0' and a newline.
            pooledBuffer[0] = (byte)'$';
            pooledBuffer[1] = (byte)'F';
            pooledBuffer[2] = (byte)'0';
            pooledBuffer[3] = (byte)'\n';

            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(pooledBuffer.AsSpan()));

            var result = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token).FreeContext();

            // A failed write returns its exception as a failed result, and no reply is awaited.
            if (result.IsFailed)
            {
                return Result.Error<FilterDescription>(result.Exception);
            }

            // Completes with the filter, a failure, or Cancelled, whichever the handlers or the
            // token set first.
            return await taskCompletionSource.Task;
        }
        finally
        {
            // Unsubscribes in reverse order on every exit path.
            eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
            eventsParser.FilterReceived -= OnFilterReceived;
            communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }
    }
}
