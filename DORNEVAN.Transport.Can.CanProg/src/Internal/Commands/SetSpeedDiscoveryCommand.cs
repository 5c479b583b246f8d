/*
 * Puts the device into speed discovery by sending a set-speed command with Silent mode and Unknown
 * speed, then reports the speed it detects. Waiting has two stages: the first ends on the device's
 * speed-selector reply, an error report, a disconnection or the timeout; the second ends on a
 * speed report or the same timeout. One linked token with one timeout covers both stages. A failed
 * first stage returns its error; a cancelled second stage returns Unknown as success.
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

internal sealed class SetSpeedDiscoveryCommand
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger logger;

    public SetSpeedDiscoveryCommand(IAsyncCommunication communication, EventsParser eventsParser, ILogger logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    /// <summary>
    /// Takes no speed: the device is asked to find one, and Unknown is a normal success value.
    /// </summary>
    public async ValueTask<Result<CanSpeed>> ExecuteAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // First stage: tracks the device's acknowledgement of the discovery request.
        var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Second stage: holds the reported speed; a report arriving before the acknowledgement is
        // kept here until the first stage finishes.
        var speedTcs = new TaskCompletionSource<Result<CanSpeed>>(TaskCreationOptions.RunContinuationsAsynchronously);

        // Errors only complete the first stage; once it has a result, later errors are ignored and
        // do not end the speed wait.
        void OnError(EventsParser sender, ErrorStatus status)
        {
            if (status == ErrorStatus.BufferRx)
            {
                tcs.TrySetResult(Result.InvalidOperation("Device RX buffer overflow on device"));
            }
            else if (status == ErrorStatus.BufferTx)
            {
                tcs.TrySetResult(Result.InvalidOperation("Device TX buffer overflow on device"));
            }
            else if (status == ErrorStatus.Speed)
            {
                tcs.TrySetResult(Result.InvalidOperation("Unable to set speed on device"));
            }
            else if (status == ErrorStatus.Mode)
            {
                tcs.TrySetResult(Result.InvalidOperation("Invalid device mode"));
            }
            else
            {
                tcs.TrySetResult(Result.InvalidOperation("Unexprected error: " + status.ToString()));
            }
        }

        // Like errors, disconnections affect only the first stage, and states outside these four
        // are ignored.
        void OnDisconnected(IAsyncCommunication sender, ConnectionState state)
        {
            if (state == ConnectionState.Disconnected)
            {
                tcs.TrySetResult(Result.InvalidOperation("Disconnected while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.LostConnection)
            {
                tcs.TrySetResult(Result.InvalidOperation("Lost connection while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.InvalidComPort)
            {
                tcs.TrySetResult(Result.InvalidOperation("Device stuck in invalid state while requesting new CAN bus speed"));
            }
            else if (state == ConnectionState.NotConnected)
            {
                tcs.TrySetResult(Result.InvalidOperation("Unable to find device to reques new CAN bus speed"));
            }
        }

        void OnSpeedSelectorReceived(EventsParser sender)
        {
            tcs.TrySetResult(Result.Ok());
        }

        void OnSpeedReceived(EventsParser sender, SpeedReceviedArgs args)
        {
            speedTcs.TrySetResult(Result.Ok(args.CanSpeed));
        }

        try
        {
            communication.ConnectionStatusChanged += OnDisconnected;
            eventsParser.SpeedReceived += OnSpeedReceived;
            eventsParser.ErrorStatusReceived += OnError;
            eventsParser.SpeedSelectorReceived += OnSpeedSelectorReceived;

            linkedCts.CancelAfter(timeout);
            // Both registrations share the token, so the timeout or the caller's cancellation
            // resolves whichever stages are still pending as cancelled.
            using var _ = linkedCts.Token.Register(() => tcs.TrySetResult(Result.Cancelled()));
            using var __ = linkedCts.Token.Register(() => speedTcs.TrySetResult(Result.Cancelled<CanSpeed>()));

            using var commandBuffer = PooledBuffer.Get(32);
            // Silent mode with Unknown speed forms the discovery request.
            var commandLen = CommandBuilder.BuildSetSpeedCommand(commandBuffer.AsSpan(), DirectStatus.Silent, CanSpeed.Unknown);

            logger?.ZeroLogInformation("Send Prog-command: {0}", Encoding.UTF8.GetString(commandBuffer.AsSpan()));
            var writeResult = await communication.WriteAsync(commandBuffer.AsMemory()[..commandLen], linkedCts.Token).FreeContext();
            if (writeResult.IsFailed)
            {
                return Result.Error<CanSpeed>(writeResult.Exception);
            }

            // A timeout before the acknowledgement ends here with an error result rather than
            // Unknown.
            var startReqResult = await tcs.Task;
            if (startReqResult.IsFailed)
            {
                return Result.Error<CanSpeed>(startReqResult.Exception);
            }

            var result = await speedTcs.Task;
            // Caller cancellation during this stage also lands here and is reported as Unknown,
            // not as cancelled.
            if (result.IsFailed && Result.IsCancelled(result))
            {
                // No speed received, it means, no CanAnalyzer is connected
                return Result.Ok(CanSpeed.Unknown);
            }

            return result;
        }
        finally
        {
            // All four handlers are detached on every exit path.
            eventsParser.SpeedSelectorReceived -= OnSpeedSelectorReceived;
            eventsParser.ErrorStatusReceived -= OnError;
            eventsParser.SpeedReceived -= OnSpeedReceived;
            communication.ConnectionStatusChanged -= OnDisconnected;
        }
    }
}
