/*
 * Queries the device's current CAN speed by sending a set-speed command with Silent mode and
 * Unknown speed, then waiting in two stages. The first completion source is settled by the
 * speed-selector event on success, or by error or connection handlers on failure. The second
 * captures the first speed report. Both stages share one linked token source and one timeout, so
 * the second stage only gets whatever time the first left. All four handlers are detached in the
 * finally block.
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
    internal sealed class SetSpeedDiscoveryCommand
    {
        private readonly IAsyncCommunication communication;

        private readonly EventsParser eventsParser;
        private readonly ILogger? logger;

        public SetSpeedDiscoveryCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger? logger)
        {
            this.communication = communication;
            this.eventsParser = eventsParser;
            this.logger = logger;
        }

        public async ValueTask<Result<CanSpeed>> ExecuteAsync(
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled<CanSpeed>(cancellationToken);

            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // First stage: signals success or failure only.
            var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Second stage: carries the reported speed. It is subscribed from the start, so a
            // speed event that arrives before the selector event is still kept.
            var speedTcs = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                communication.ConnectionStatusChanged += OnConnectionStatusChanged;
                eventsParser.SpeedReceived += OnSpeedReceived;
                eventsParser.ErrorStatusReceived += OnErrorStatusReceived;
                eventsParser.SpeedSelectorReceived += OnSpeedSelectorReceived;
                cancellationTokenSource.CancelAfter(timeout);
                // One cancellation settles both stages at the same moment, so neither wait can
                // outlast the deadline.
                using var _ilDisposible = cancellationTokenSource.Token.Register(() => tcs.TrySetResult(Result.Cancelled()));
                using var saeIlDisposible = cancellationTokenSource.Token.Register(() => speedTcs.TrySetResult(Result.Cancelled<CanSpeed>()));
                using var context = PooledBuffer.Get(32); // 32 - length of the buffer
                // Passes Silent and Unknown instead of a concrete rate; the returned speed comes
                // only from the device's reply.
                var length = CommandBuilder.BuildSetSpeedCommand(context.AsSpan(), DirectStatus.Silent, CanSpeed.Unknown);
                logger?.ZeroLogInformation("Send Prog-command: {0}", System.Text.Encoding.UTF8.GetString(context.AsSpan()));
                // Only the first length bytes are written. The write observes the linked token, so
                // the deadline also bounds it.
                var result = await communication.WriteAsync(context.AsMemory()[..length], cancellationTokenSource.Token).FreeContext();
                if (result.IsFailed) return Result.Error<CanSpeed>(result.Exception);

                result = await tcs.Task;
                // Errors from the first stage are returned before any speed is awaited.
                if (result.IsFailed) return Result.Error<CanSpeed>(result.Exception);

                var speedResult = await speedTcs.Task;
                // Example: the selector event arrives but no speed report comes before the
                // timeout, so speedTcs becomes Cancelled and the method returns
                // Ok(CanSpeed.Unknown) instead of a failure.
                if (speedResult.IsFailed && Result.IsCancelled(ref speedResult)) return Result.Ok(CanSpeed.Unknown);
                return speedResult;
            }
            finally
            {
                eventsParser.SpeedSelectorReceived -= OnSpeedSelectorReceived;
                eventsParser.ErrorStatusReceived -= OnErrorStatusReceived;
                eventsParser.SpeedReceived -= OnSpeedReceived;
                communication.ConnectionStatusChanged -= OnConnectionStatusChanged;
            }

            // Settles only the first stage. States other than the four checked leave the wait
            // running.
            void OnConnectionStatusChanged(IAsyncCommunication sender, ConnectionState state)
            {
                if (state == ConnectionState.Invalid)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Disconnected while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.LostConnection)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Lost connection while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.Jammed)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Device stuck in invalid state while requesting new CAN bus speed"));
                    return;
                }
                if (state == ConnectionState.Absent)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Unable to find device to reques new CAN bus speed"));
                    return;
                }
            }

            // Each error code fails the first stage. Codes not listed, such as Send, Filter or
            // Cmd, fall through to the generic message.
            void OnErrorStatusReceived(EventsParser sender, ErrorStatus status)
            {
                if (status == ErrorStatus.BufferRx)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Device RX buffer overflow on device"));
                    return;
                }
                if (status == ErrorStatus.BufferTx)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Device TX buffer overflow on device"));
                    return;
                }
                if (status == ErrorStatus.Speed)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Unable to set speed on device"));
                    return;
                }
                if (status == ErrorStatus.Mode)
                {
                    tcs.TrySetResult(Result.InvalidOperation("Invalid device mode"));
                    return;
                }
                tcs.TrySetResult(Result.InvalidOperation($"Unexprected error: {status}"));
            }

            // The selector event carries no data. It only marks the first stage as successful.
            void OnSpeedSelectorReceived(EventsParser sender) => tcs.TrySetResult(Result.Ok());

            // Any reported speed is accepted as-is, with no comparison and with the status
            // ignored. Only the first report is kept.
            void OnSpeedReceived(EventsParser sender, DirectStatus status, CanSpeed canSpeed) => speedTcs.TrySetResult(Result.Ok(canSpeed));

        }
    }
}
