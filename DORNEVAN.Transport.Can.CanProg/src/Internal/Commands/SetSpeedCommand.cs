/*
 * Requests a new CAN bus speed in a given mode and waits for the device to report its speed. The
 * device's speed report, error reports, connection changes and the timeout or cancellation
 * registration all race to set one completion source through TrySetResult, so only the first
 * result counts. A report matching the requested speed succeeds; any other fails, for example
 * asking for Kb500 and hearing Kb250. Handlers are attached before the write and removed in
 * finally.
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

internal sealed class SetSpeedCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger logger;

    public SetSpeedCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    /// <summary>
    /// Both the requested mode and speed go into the command; the result is the confirmed speed or
    /// a failed result.
    /// </summary>
    public async ValueTask<Result<CanSpeed>> ExecuteAsync(DirectStatus status, CanSpeed newCanSpeed, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // Continuations run asynchronously so that setting the result from a parser or connection
        // event does not run the caller's code inline.
        var tcs = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Unlisted codes such as Send, Filter and Cmd get the generic message; None equals Mode,
        // so it reads as an invalid mode.
        void OnError(EventsParser sender, ErrorStatus status)
        {
            if (status == ErrorStatus.BufferRx)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device RX buffer overflow on device"));
            }
            else if (status == ErrorStatus.BufferTx)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device TX buffer overflow on device"));
            }
            else if (status == ErrorStatus.Speed)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to set speed on device"));
            }
            else if (status == ErrorStatus.Mode)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Invalid device mode"));
            }
            else
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Unexprected error: " + status.ToString()));
            }
        }

        // Only these four states end the wait; any other state change is ignored.
        void OnDisconnected(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Disconnected while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.LostConnection)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Lost connection while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.InvalidComPort)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device stuck in invalid state while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.NotConnected)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to find device to reques new CAN bus speed"));
            }
        }

        // The first speed report settles the wait either way; later reports are ignored by
        // TrySetResult.
        void OnSpeedReceived(EventsParser sender, SpeedReceviedArgs args)
        {
            var canSpeed = args.CanSpeed;
            // A reported speed other than the requested one fails, in any mode.
            if (canSpeed != newCanSpeed)
            {
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Failed to change CAN speed"));
                return;
            }

            tcs.TrySetResult(Result.Ok(canSpeed));
        }

        try
        {
            communication.ConnectionStatusChanged += OnDisconnected;
            eventsParser.SpeedReceived += OnSpeedReceived;
            eventsParser.ErrorStatusReceived += OnError;

            // The timeout counts from before the write.
            linkedCts.CancelAfter(timeout);

            // When the linked token cancels, the task resolves as cancelled instead of throwing;
            // disposing the registration on exit stops it firing late.
            using var _ = linkedCts.Token.Register(() => tcs.TrySetResult(Result.Cancelled<CanSpeed>()));

            using var commandBuffer = PooledBuffer.Get(32);
            var commandLen = CommandBuilder.BuildSetSpeedCommand(commandBuffer.AsSpan(), status, newCanSpeed);

            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(commandBuffer.AsSpan()));
            // The write is limited to commandLen bytes and can be cut short by the timeout.
            var writeResult = await communication.WriteAsync(commandBuffer.AsMemory()[..commandLen], linkedCts.Token).FreeContext();
            if (writeResult.IsFailed)
            {
                // A failed write returns immediately; the finally block still detaches the
                // handlers.
                return Result.Error<CanSpeed>(writeResult.Exception);
            }

            return await tcs.Task;
        }
        finally
        {
            eventsParser.ErrorStatusReceived -= OnError;
            eventsParser.SpeedReceived -= OnSpeedReceived;
            communication.ConnectionStatusChanged -= OnDisconnected;
        }
    }
}
