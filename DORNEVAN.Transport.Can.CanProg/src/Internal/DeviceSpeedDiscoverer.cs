/*
 * Finds the bus speed of the attached device by cycling through a fixed speed list. It stops when
 * the device reports a known speed and a ready event has been seen, or when a test message
 * succeeds after a speed has been forced. The constructor subscribes to the parser's ready event,
 * whose handler sets a shared flag, and Dispose removes that subscription. DiscoverAsync resets
 * the flag and optionally installs a filter. Then, for each speed, it tries discovery mode, a
 * state query, a set-speed command and test messages in that order, and it only stops on a find or
 * on cancellation.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.Internal.Commands;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class DeviceSpeedDiscoverer
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger logger;
    private readonly bool includeFilterReset;

    private static readonly CanSpeed[] availableCanSpeeds =
    [
        CanSpeed.Kb1000,
        CanSpeed.Kb800,
        CanSpeed.Kb500,
        CanSpeed.Kb250,
        CanSpeed.Kb125,
        CanSpeed.Kb100,
        CanSpeed.Kb83dot3,
        CanSpeed.Kb62dot5,
        CanSpeed.Kb50,
        CanSpeed.Kb33dot3,
    ];

    /// <summary>
    /// Set by the event handler and read by DiscoverAsync. It is reset once per call and never
    /// inside the loop, so a ready event from any earlier step still counts in later rounds.
    /// </summary>
    private SafeFlag isReady = new(false);

    public DeviceSpeedDiscoverer(
        IAsyncCommunication communication,
        EventsParser eventsParser,
        bool includeFilterReset,
        ILogger logger
    )
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        // The handler is attached for the object's whole life, but the reset before the discovery
        // loop discards any ready events received before a call.
        this.eventsParser.ReadyStatusReceived += OnReadyStatusReceived;
        this.includeFilterReset = includeFilterReset;
        this.logger = logger;
    }

    /// <summary>
    /// Must be called to detach from the parser, because the parser holds a reference to this
    /// instance through the handler for as long as the subscription exists.
    /// </summary>
    public void Dispose() =>
        eventsParser.ReadyStatusReceived -= OnReadyStatusReceived;

    public async ValueTask<Result<CanSpeed>> DiscoverAsync(
        CancellationToken cancellationToken
    )
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        GetCurrentStateCommand getCurrentStateCommand =
            new(communication, eventsParser, logger);
        SetSpeedDiscoveryCommand setSpeedDiscoveryCommand =
            new(communication, eventsParser, logger);
        SetSpeedCommand setSpeedCommand =
            new(communication, eventsParser, logger);
        CanTestMessageCommand canTestMessageCommand =
            new(communication, eventsParser, logger);
        SetFilterCommand setFilterCommand =
            new(communication, eventsParser, logger);

        bool speedDiscovered = false;
        CanSpeed discoveredCanSpeed = CanSpeed.Unknown;

        if (includeFilterReset)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>(
                    "Speed discovering cancelled by user request"
                );
            }

            FilterDescription filter = FilterDescription.FromCanId(2016, 2024, 2015, 2000);
            // The filter result is discarded, so a failed filter setup does not stop discovery.
            _ = await setFilterCommand.ExecuteAsync(filter, TimeSpan.FromMilliseconds(50), cancellationToken).FreeContext();
        }

        isReady.Reset();

        // This loop has no upper bound: the index keeps growing and wraps over the list. For
        // example, index 12 picks the entry at position 2, Kb500, with shouldSendMessage false.
        for (
            uint speedIndex = 0;
            !speedDiscovered;
            speedIndex++
        )
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>(
                    "Speed discovering cancelled by user request"
                );
            }

            bool shouldSendMessage = speedIndex < availableCanSpeeds.Length;
            CanSpeed speed =
                availableCanSpeeds[speedIndex % availableCanSpeeds.Length];

            var discoveryResult = await setSpeedDiscoveryCommand
                .ExecuteAsync(TimeSpan.FromMilliseconds(500), cancellationToken)
                .FreeContext();

            // A known speed from discovery mode is accepted only if a ready event has arrived by
            // the end of a 50 ms wait. Otherwise the state query is tried next.
            if (discoveryResult is { IsSuccess: true, Value: not CanSpeed.Unknown })
            {
                await TimeSpan.FromMilliseconds(50);
                if ((bool)isReady)
                {
                    speedDiscovered = true;
                    discoveredCanSpeed = discoveryResult.Value;
                    break;
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>(
                    "Speed discovering cancelled by user request"
                );
            }

            var getCurrentStateResult = await getCurrentStateCommand
                .ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken)
                .FreeContext();
            // The same acceptance rule as discovery mode, applied to the speed from the state
            // query.
            if (
                getCurrentStateResult is
                    { IsSuccess: true, Value: not CanSpeed.Unknown }
            )
            {
                await TimeSpan.FromMilliseconds(50);
                if ((bool)isReady)
                {
                    speedDiscovered = true;
                    discoveredCanSpeed = getCurrentStateResult.Value;
                    break;
                }
            }

            CanSpeed appliedSpeed = CanSpeed.Unknown;
            bool retrySetSpeed;

            do
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return Result.Cancelled<CanSpeed>(
                        "Speed discovering cancelled by user request"
                    );
                }

                var setSpeedFeedback = await setSpeedCommand
                    .ExecuteAsync(
                        DirectStatus.Normal,
                        speed,
                        TimeSpan.FromMilliseconds(250),
                        cancellationToken
                    )
                    .FreeContext();
                retrySetSpeed = false;
                // Success records the applied speed. A cancelled result, or one that is neither
                // failed nor successful, repeats the command, and the token check at the top ends
                // a cancelled run. Any other failure leaves appliedSpeed as Unknown and moves on.
                if (!setSpeedFeedback.IsFailed || Result.IsCancelled(ref setSpeedFeedback))
                {
                    if (setSpeedFeedback.IsSuccess)
                    {
                        appliedSpeed = speed;
                    }
                    else
                    {
                        retrySetSpeed = true;
                    }
                }
            }
            while (retrySetSpeed);

            // The first pass over the list sends one test message per speed. Later passes send up
            // to 50, each with a 50 ms timeout.
            var attempts = shouldSendMessage ? 1 : 50;
            for (
                int attempt = 0;
                attempt < attempts;
                attempt++
            )
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return Result.Cancelled<CanSpeed>(
                        "Speed discovering cancelled by user request"
                    );
                }

                var sendResult = await canTestMessageCommand
                    .ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken)
                    .FreeContext();
                if (sendResult.IsSuccess)
                {
                    speedDiscovered = true;
                    // The reported speed is appliedSpeed, which stays Unknown when the set-speed
                    // command failed in this round.
                    discoveredCanSpeed = appliedSpeed;
                    break;
                }
            }
        }

        // A cancellation that lands after a speed was found still takes precedence over the found
        // speed.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        if (speedDiscovered)
        {
            return Result.Ok(discoveredCanSpeed);
        }

        return Result.InvalidOperation<CanSpeed>("Unable to discover speed");
    }

    /// <summary>
    /// Only sets the flag. DiscoverAsync reads the flag after each 50 ms wait rather than awaiting
    /// the event.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnReadyStatusReceived(EventsParser sender) => isReady.Set();
}
