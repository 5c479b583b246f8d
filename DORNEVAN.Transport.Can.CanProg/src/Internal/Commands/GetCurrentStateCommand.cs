/*
 * Asks the device for its current CAN bus speed by writing the two-byte command "$\n". It then
 * waits for one of several parser events. A speed reply yields that speed, and a speed-selector
 * reply yields CanSpeed.Unknown. An error status or a failing connection state yields a failure,
 * and timeout or cancellation yields Cancelled. The handlers are attached before the write and
 * removed in finally. The timeout is armed only after the write succeeds, so it limits just the
 * wait for the reply.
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

internal class GetCurrentStateCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger? logger;

    public GetCurrentStateCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    public async ValueTask<Result<CanSpeed>> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Nothing is subscribed or written when the caller has already cancelled.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Holds whichever outcome comes first; TrySetResult leaves later outcomes unused.
        var taskCompletionSource = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);

        // States outside these four are ignored, so a reconnect or other change does not end the
        // wait.
        void OnConnectionStatusChanged(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Disconnected while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.ConnectionFailed)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Lost connection while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.InvalidState)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device stuck in invalid state while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.NotFound)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to find device to reques new CAN bus speed"));
            }
        }

        // Any error status fails the request; None and unlisted values fail too, the latter with
        // the status in the message.
        void OnErrorStatusReceived(EventsParser sender, ErrorStatus status)
        {
            if (status == ErrorStatus.BufferRx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device RX buffer overflow on device"));
            }
            else if (status == ErrorStatus.BufferTx)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Device TX buffer overflow on device"));
            }
            else if (status == ErrorStatus.Send)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to send CAN message"));
            }
            else if (status == ErrorStatus.None)
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>("Invalid device mode"));
            }
            else
            {
                taskCompletionSource.TrySetResult(Result.InvalidOperation<CanSpeed>($"Unexprected error: {status}"));
            }
        }

        // A speed reply carries the speed in its event arguments and ends the wait successfully.
        void OnSpeedReceived(EventsParser sender, SpeedReceviedArgs args)
        {
            taskCompletionSource.TrySetResult(Result.Ok(args.CanSpeed));
        }

        // The speed-selector reply has no speed value, so it succeeds with CanSpeed.Unknown.
        void OnSpeedSelectorReceived(EventsParser sender)
        {
            taskCompletionSource.TrySetResult(Result.Ok(CanSpeed.Unknown));
        }

        try
        {
            communication.ConnectionStatusChanged += OnConnectionStatusChanged;
            eventsParser.SpeedReceived += OnSpeedReceived;
            eventsParser.SpeedSelectorReceived += OnSpeedSelectorReceived;
            // All four handlers are attached before the write so a fast reply cannot slip past.
            eventsParser.ErrorStatusReceived += OnErrorStatusReceived;

            // Caller cancellation, or the timeout armed later, settles the result as Cancelled.
            using var registration = cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetResult(Result.Cancelled<CanSpeed>()));
            using var pooledBuffer = PooledBuffer.Get(2);

            // The command is the single character '$' followed by a newline.
            pooledBuffer[0] = (byte)'$';
            pooledBuffer[1] = (byte)'\n';

            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(pooledBuffer.AsSpan()));

            // FreeContext is applied to the write's awaitable before it is awaited.
            var result = await communication.WriteAsync(pooledBuffer.AsMemory(), cancellationTokenSource.Token).FreeContext();

            // The write's exception is carried into a failed Result<CanSpeed> rather than thrown.
            if (result.IsFailed)
            {
                return Result.Error<CanSpeed>(result.Exception);
            }

            // Timing starts after the write, so a slow write does not eat into the reply timeout.
            cancellationTokenSource.CancelAfter(timeout);

            return await taskCompletionSource.Task;
        }
        finally
        {
            // Handlers come off in reverse order, on every path out of the try block.
            eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
            eventsParser.SpeedSelectorReceived -= OnSpeedSelectorReceived;
            eventsParser.SpeedReceived -= OnSpeedReceived;
            communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }
    }
}
