/*
 * Sends the four-byte command "$F0" plus newline and returns the filter description the device
 * reports back. ExecuteAsync attaches local handlers for connection changes, device errors and the
 * filter report. Each handler settles one shared TaskCompletionSource, as do the timeout and
 * caller cancellation. The timeout is armed before the write, so it bounds both the send and the
 * reply. All handlers are removed in finally.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

internal sealed class ResetFilterCommand
{
    private readonly IAsyncCommunication         communication;
    /// <summary>
    /// May be null; logging is null-conditional.
    /// </summary>
    private readonly ILogger                     logger;
    private readonly EventsParser                eventsParser;

    public ResetFilterCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.logger        = logger;
        this.eventsParser  = eventsParser;
    }

    public async ValueTask<Result<FilterDescription>> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before any handler is attached or any byte is sent.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<FilterDescription>(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // Only the first outcome is kept; later TrySetResult calls are ignored.
        var taskCompletionSource = new TaskCompletionSource<Result<FilterDescription>>(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnCommunicationStateChanged(IAsyncCommunication sender, ConnectionState state)
        {
            // States other than these four leave the wait running.
            switch (state)
            {
                case ConnectionState.DisconnectedFromDevice:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Disconnected while requesting new CAN bus speed"));
                    break;
                case ConnectionState.ConnectionLost:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Lost connection while requesting new CAN bus speed"));
                    break;
                case ConnectionState.Inoperative:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device stuck in invalid state while requesting new CAN bus speed"));
                    break;
                case ConnectionState.ConnectionFailure:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unable to find device to reques new CAN bus speed"));
                    break;
            }
        }
        void OnErrorOccurred(EventsParser sender, ErrorStatus status)
        {
            // ErrorStatus.Send is not listed here, so it lands in the default branch with the
            // status text in its message.
            switch (status)
            {
                case ErrorStatus.BufferRx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device RX buffer overflow on device"));
                    break;
                case ErrorStatus.BufferTx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Device TX buffer overflow on device"));
                    break;
                case ErrorStatus.Speed:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unable to set speed on device"));
                    break;
                case ErrorStatus.Mode:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Invalid device mode"));
                    break;
                default:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<FilterDescription>("Unexprected error: " + status));
                    break;
            }
        }

        void OnFilterReceived(EventsParser sender, FilterDescription filter)
        {
            // Any filter report that arrives while the handler is subscribed becomes the Ok
            // result.
            taskCompletionSource.TrySetResult(Result.Ok(filter));
        }


        try
        {
            communication.ConnectionStatusChanged += OnCommunicationStateChanged;
            eventsParser.FilterReceived += OnFilterReceived;
            eventsParser.ErrorStatusReceived += OnErrorOccurred;
            // This is armed before Register. With TimeSpan.Zero the token may already be cancelled
            // when Register runs, and Register then invokes the callback at once, so the result is
            // Cancelled before the command is sent.
            cancellationTokenSource.CancelAfter(timeout);

            using var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled<FilterDescription>()));
            using var pooledBuffer = PooledBuffer.Get(4);

            pooledBuffer[0] = (byte) '$';
            pooledBuffer[1] = (byte) 'F';
            pooledBuffer[2] = (byte) '0';
            pooledBuffer[3] = (byte) '\n';

            // UTF-8 decoding of the buffer logs the command text itself, newline included.
            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(pooledBuffer.AsSpan()));
            // The linked token is passed, so the timeout armed above also applies to the write.
            var result = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token).FreeContext();
            // A failed write becomes an error Result carrying its exception, and no reply is
            // awaited.
            if(result.IsFailed)
                return Result.Error<FilterDescription>(result.Exception);

            return await taskCompletionSource.Task;
        }
        finally
        {
            // Handlers are detached on every exit path, including the early return after a failed
            // write.
            eventsParser.ErrorStatusReceived -= OnErrorOccurred;
            eventsParser.FilterReceived -= OnFilterReceived;
            communication.ConnectionStatusChanged -= OnCommunicationStateChanged;
        }
    }
}
