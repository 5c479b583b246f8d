/*
 * Sends a set-speed request to the device and waits until it confirms, rejects or loses contact,
 * or a deadline passes. ExecuteAsync attaches local handlers to the connection and parser events,
 * writes the built command, then awaits one TaskCompletionSource that the first firing handler
 * settles. Timeout and caller cancellation flow through a linked token source into that same
 * completion source. The finally block detaches all three handlers whatever the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Reactive;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands
{
    internal sealed class SetSpeedCommand
    {

        private readonly IAsyncCommunication communication;

        private readonly EventsParser eventsParser;
        private readonly ILogger? logger;

        public SetSpeedCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
        {
            this.communication = communication;
            this.eventsParser = eventsParser;
            this.logger = logger;
        }

        /// <summary>
        /// Returns Ok with the confirmed speed, or an error, InvalidOperation or Cancelled result;
        /// a timeout also comes back as Cancelled rather than as a thrown exception.
        /// </summary>
        public async ValueTask<Result<CanSpeed>> ExecuteAsync(
            DirectStatus status,
            CanSpeed newCanSpeed,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            // Returns early without subscribing or writing when the caller has already cancelled.
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled<CanSpeed>(cancellationToken);

            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // Continuations run asynchronously, so a handler calling TrySetResult on the event
            // thread does not run the rest of ExecuteAsync inline.
            var tcs = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                // Handlers are attached before the write, so a reply that arrives right after
                // sending is not missed.
                communication.ConnectionStatusChanged += OnConnectionStatusChanged;
                eventsParser.SpeedReceived += OnSpeedReceived;
                eventsParser.ErrorStatusReceived += OnErrorStatusReceived;
                // The deadline starts here and covers both the write and the wait for a reply.
                cancellationTokenSource.CancelAfter(timeout);
                // On timeout or caller cancellation the awaited result becomes Cancelled. If a
                // handler has already settled it, TrySetResult does nothing.
                using var _ = cancellationTokenSource.Token.Register(() => tcs.TrySetResult(Result.Cancelled<CanSpeed>()));
                using var context = PooledBuffer.Get(32); // 32 - длина буфера
                var length = CommandBuilder.BuildSetSpeedCommand(context.AsSpan(), status, newCanSpeed);
                logger?.ZeroLogInformation("Send Prog-command: {0}", System.Text.Encoding.UTF8.GetString(context.AsSpan()));
                // Only the first length bytes are sent, and the write also observes the linked
                // token, so a stalled write ends at the deadline.
                var result = await communication.WriteAsync(context.AsMemory()[..length], cancellationTokenSource.Token).FreeContext();
                // A failed write returns at once without waiting for a reply. The finally block
                // still unsubscribes.
                if (result.IsFailed) return Result.Error<CanSpeed>(result.Exception);

                // Only the first settled result is seen, because later TrySetResult calls from
                // other events return false and are ignored.
                return await tcs.Task;
            }
            finally
            {
                // Removal mirrors the subscriptions, so no handler keeps the completion source or
                // the requested speed alive after return.
                eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
                eventsParser.SpeedReceived -= OnSpeedReceived;
                communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
            }

            // States other than the four checked here leave the task unset, so waiting continues.
            void OnConnectionStatusChanged(IAsyncCommunication sender, ConnectionState state)
            {
                if (state == ConnectionState.Invalid)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Disconnected while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.LostConnection)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Lost connection while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.Jammed)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device stuck in invalid state while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.Absent)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to find device to reques new CAN bus speed"));
                    return;
                }
            }

            void OnErrorStatusReceived(EventsParser sender, ErrorStatus status)
            {
                if (status == ErrorStatus.BufferRx)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device RX buffer overflow on device"));
                    return;
                }
                if (status == ErrorStatus.BufferTx)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Device TX buffer overflow on device"));
                    return;
                }
                if (status == ErrorStatus.Speed)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Unable to set speed on device"));
                    return;
                }
                if (status == ErrorStatus.Mode)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Invalid device mode"));
                    return;
                }
                // Any other code, such as Send, Filter or Cmd, also ends the wait as a failure.
                tcs.TrySetResult(Result.InvalidOperation<CanSpeed>($"Unexprected error: {status}"));
            }

            // Example: requesting Kb500 and receiving Kb250 gives "Failed to change CAN speed",
            // while receiving Kb500 gives Ok(Kb500). The status argument is not checked.
            void OnSpeedReceived(EventsParser sender, DirectStatus status, CanSpeed canSpeed)
            {
                // Fails whenever the reported speed differs from the requested one, in any mode.
                if (canSpeed != newCanSpeed)
                {
                    tcs.TrySetResult(Result.InvalidOperation<CanSpeed>("Failed to change CAN speed"));
                    return;
                }
                tcs.TrySetResult(Result.Ok(canSpeed));
            }
        }

    }
}
