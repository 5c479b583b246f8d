/*
 * Asks the device for its current CAN bus speed by sending the two-byte command "$" plus newline,
 * then waits for the parser to report the speed. ExecuteAsync attaches local handlers for
 * connection changes, device errors, a speed report and a speed-selector report, and all of them
 * settle one shared TaskCompletionSource. A speed report yields that speed, a selector report
 * yields CanSpeed.Unknown, and errors or cancellation yield failures. The write is awaited before
 * the timeout is armed, and every handler is removed in finally.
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

internal class GetCurrentStateCommand
{
    private readonly IAsyncCommunication         communication;
    /// <summary>
    /// May be null; logging is null-conditional.
    /// </summary>
    private readonly ILogger                     logger;
    private readonly EventsParser                eventsParser;

    public GetCurrentStateCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.logger        = logger;
        this.eventsParser  = eventsParser;
    }

    public async ValueTask<Result<CanSpeed>> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before any handler is attached or any byte is sent.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // The first outcome wins; asynchronous continuations keep event-raising threads from
        // running the awaiting code inline.
        var taskCompletionSource = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnCommunicationStateChanged(IAsyncCommunication sender, ConnectionState state)
        {
            // Only these four states end the wait; other state changes are ignored.
            switch (state)
            {
                case ConnectionState.DisconnectedFromDevice:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Disconnected while requesting new CAN bus speed"));
                    break;
                case ConnectionState.ConnectionLost:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Lost connection while requesting new CAN bus speed"));
                    break;
                case ConnectionState.Inoperative:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device stuck in invalid state while requesting new CAN bus speed"));
                    break;
                case ConnectionState.ConnectionFailure:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to find device to reques new CAN bus speed"));
                    break;
            }
        }
        void OnErrorOccurred(EventsParser sender, ErrorStatus status)
        {
            // Unlisted statuses fall to the default branch, which appends the status text to the
            // message.
            switch (status)
            {
                case ErrorStatus.BufferRx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device RX buffer overflow on device"));
                    break;
                case ErrorStatus.BufferTx:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device TX buffer overflow on device"));
                    break;
                case ErrorStatus.Send:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to send CAN message"));
                    break;
                case ErrorStatus.Mode:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Invalid device mode"));
                    break;
                default:
                    taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Unexprected error: " + status));
                    break;
            }
        }

        // The DirectStatus argument is ignored; only the reported speed is returned.
        void OnSpeedReceived(EventsParser sender, DirectStatus status, CanSpeed canSpeed)
        {
            taskCompletionSource.TrySetResult(Result.Ok(canSpeed));
        }
        // A selector report carries no speed, so success is returned with CanSpeed.Unknown.
        void OnSpeedSelectorReceived(EventsParser sender)
        {
            taskCompletionSource.TrySetResult(Result.Ok(CanSpeed.Unknown));
        }

        try
        {
            // Handlers attach before the write, so a reply that arrives during the send is caught.
            communication.ConnectionStatusChanged += OnCommunicationStateChanged;
            eventsParser.SpeedReceived += OnSpeedReceived;
            eventsParser.SpeedSelectorReceived += OnSpeedSelectorReceived;
            eventsParser.ErrorStatusReceived += OnErrorOccurred;

            using var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled<CanSpeed>()));
            using var pooledBuffer = PooledBuffer.Get(2);

            pooledBuffer[0] = (byte)'$';
            pooledBuffer[1] = (byte)'\n';
            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(pooledBuffer.AsSpan()));
            // The write gets the linked token, but no timeout is armed yet, so only the caller can
            // cancel it here.
            var result = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token).FreeContext();
            // A failed write is turned into an error Result carrying its exception, and no reply
            // is awaited.
            if(result.IsFailed)
                return Result.Error<CanSpeed>(result.Exception);

            // The timeout covers only the wait for the reply; TimeSpan.Zero makes the result
            // Cancelled almost at once unless a report has already arrived.
            cancellationTokenSource.CancelAfter(timeout);

            return await taskCompletionSource.Task;
        }
        finally
        {
            eventsParser.ErrorStatusReceived -= OnErrorOccurred;
            eventsParser.SpeedSelectorReceived -= OnSpeedSelectorReceived;
            eventsParser.SpeedReceived -= OnSpeedReceived;
            communication.ConnectionStatusChanged -= OnCommunicationStateChanged;
        }
    }
}
