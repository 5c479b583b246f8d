/*
 * Finds the bus speed a CAN adapter is using by stepping through a fixed list of candidate speeds
 * until the device confirms one. Each DiscoverAsync call builds its own command objects over the
 * shared channel and events parser, and can send a filter first. On every pass it asks for the
 * device's speed-discovery result and then its current state. If neither confirms a speed, it sets
 * the next candidate and probes it with test messages. A READY event from the parser sets a shared
 * flag through OnReadyStatusReceived, and both state checks read that flag; Dispose removes the
 * subscription.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.Internal.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class DeviceSpeedDiscoverer
{
    /// <summary>
    /// Passed to every command DiscoverAsync builds; this class never reads or writes it directly.
    /// </summary>
    private readonly IAsyncCommunication communication;
    /// <summary>
    /// Shared with the commands; its ReadyStatusReceived event drives isReady until Dispose
    /// detaches the handler.
    /// </summary>
    private readonly EventsParser eventsParser;
    /// <summary>
    /// When true, DiscoverAsync sends a filter before the speed loop starts; the constructor always
    /// overwrites this initializer.
    /// </summary>
    private readonly bool includeFilterReset = false;
    private readonly ILogger logger;
    /// <summary>
    /// Set by OnReadyStatusReceived and read after each state check. It is reset only once per
    /// DiscoverAsync, so a READY arriving at any point after that reset counts.
    /// </summary>
    private SafeFlag isReady = new SafeFlag(false);
    /// <summary>
    /// Candidates in the order they are tried, fastest first. The loop index wraps over these ten
    /// entries.
    /// </summary>
    private static readonly CanSpeed[] availableCanSpeeds = new CanSpeed[]
    {
            CanSpeed.Kb1000,
            CanSpeed.Kb800,
            CanSpeed.Kb500,
            CanSpeed.Kb250,
            CanSpeed.Kb125,
            CanSpeed.Kb100,
            CanSpeed.Kb83dot3,
            CanSpeed.Kb62dot5,
            CanSpeed.Kb50,
            CanSpeed.Kb33dot3
    };

    public DeviceSpeedDiscoverer(IAsyncCommunication communication, EventsParser eventsParser, bool includeFilterReset, ILogger logger)
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.eventsParser.ReadyStatusReceived += OnReadyStatusReceived;
        this.includeFilterReset = includeFilterReset;
        this.logger = logger;
    }

    /// <summary>
    /// Detaches the handler added in the constructor. Until then the parser's event keeps this
    /// instance reachable and keeps setting isReady.
    /// </summary>
    public void Dispose()
    {
        eventsParser.ReadyStatusReceived -= OnReadyStatusReceived;
    }

    /// <summary>
    /// Finishes only when a check confirms a speed or the token is cancelled, because the loop has
    /// no pass limit. A token that is already cancelled returns at once with no command sent.
    /// </summary>
    public async ValueTask<Result<CanSpeed>> DiscoverAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<CanSpeed>(cancellationToken);
        }

        // These are fresh command objects on each call, all sharing the same channel, parser and
        // logger.
        var getCurrentState = new GetCurrentStateCommand(communication, eventsParser, logger);
        var setSpeedDiscovery = new SetSpeedDiscoveryCommand(communication, eventsParser, logger);
        var setCanSpeed = new SetSpeedCommand(communication, eventsParser, logger);
        var setTestMessage = new CanTestMessageCommand(communication, eventsParser, logger);
        var setFilter = new SetFilterCommand(communication, eventsParser, logger);

        var isDeviceReady = false;
        CanSpeed discoveredSpeed = CanSpeed.Unknown;
        if (includeFilterReset)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>("Speed discovering cancelled by user request");
            }

            // FromCanId packs four constant IDs into a ById filter. The result is discarded, so a
            // failed or timed-out filter does not stop discovery.
            var allPassFilter = FilterDescription.FromCanId(0x7E0, 0x7E8, 0x7DF, 0x7D0);
            _ = await setFilter.ExecuteAsync(allPassFilter, TimeSpan.FromMilliseconds(50), cancellationToken).FreeContext();
        }

        isReady.Reset();
        // Speed discovering
        for (var currentSpeedIndex = 0U; !isDeviceReady; ++currentSpeedIndex)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>("Speed discovering cancelled by user request");
            }

            // This is true for the first ten passes, indices 0 to 9. After that the modulo wraps:
            // for example, index 12 gives 12 % 10 = 2, so Kb500 is tried with isSpeedFullIteration
            // false.
            var isSpeedFullIteration = currentSpeedIndex < availableCanSpeeds.Length;
            var currentSpeed = availableCanSpeeds[currentSpeedIndex % availableCanSpeeds.Length];

            // Check current device state
            {
                // Asks for the speed-discovery result with a 500 ms timeout. A failed result, or
                // Unknown, just moves on to the next check.
                var result = await setSpeedDiscovery.ExecuteAsync(TimeSpan.FromMilliseconds(500), cancellationToken).FreeContext();
                if (result.IsSuccess)
                {
                    switch (result.Value)
                    {
                        case CanSpeed.Unknown:
                            break;
                        default:
                            // The 50 ms awaited between the reply and the isReady test lets a
                            // READY event reach OnReadyStatusReceived. A known speed is accepted
                            // only if that flag is set.
                            await TimeSpan.FromMilliseconds(50);
                            if (isReady)
                            {
                                isDeviceReady = true;
                                discoveredSpeed = result.Value;
                                break;
                            }
                            else
                            {
                                break;
                            }
                    }
                }
                else
                {
                    // Ignoring
                }
            }

            if (isDeviceReady)
            {
                break;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled<CanSpeed>("Speed discovering cancelled by user request");
            }

            // Secondary device state check
            {
                // Same acceptance rule as the first check, using the current-state command with a
                // shorter 50 ms timeout.
                var result = await getCurrentState.ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken).FreeContext();
                if (result.IsSuccess)
                {
                    switch (result.Value)
                    {
                        case CanSpeed.Unknown:
                            break;
                        default:
                            // Wait for device ready or timeout
                            await TimeSpan.FromMilliseconds(50);
                            if (isReady)
                            {
                                isDeviceReady = true;
                                discoveredSpeed = result.Value;
                            }
                            break;
                    }
                }
                else
                {
                    // Ignoring
                }
            }

            if (isDeviceReady)
            {
                break;
            }

            // Stays Unknown if setting the speed fails with a non-cancelled result.
            var currentSpeedToSet = CanSpeed.Unknown;
            // Set speed
            while (true)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return Result.Cancelled<CanSpeed>("Speed discovering cancelled by user request");
                }

                // This repeats while the command reports a cancelled result but the token itself
                // is not cancelled. Any other failure, or a success, ends the retry.
                var result = await setCanSpeed.ExecuteAsync(DirectStatus.Normal, currentSpeed, TimeSpan.FromMilliseconds(250), cancellationToken).FreeContext();
                if (result.IsFailed && !result.IsCancelled())
                {
                    break;
                }

                if (result.IsSuccess)
                {
                    currentSpeedToSet = currentSpeed;
                    break;
                }
            }

            // The first sweep sends one test message per speed. Later sweeps send up to 50, giving
            // each speed more chances to answer.
            var totalRetries = isSpeedFullIteration ? 1 : 50;
            for (var i = 0; i < totalRetries; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return Result.Cancelled<CanSpeed>("Speed discovering cancelled by user request");
                }

                // A successful test message is taken as proof that the device communicates at the
                // speed just set.
                var result = await setTestMessage.ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken).FreeContext();
                if (result.IsSuccess)
                {
                    // Current device is correct
                    isDeviceReady = true;
                    discoveredSpeed = currentSpeedToSet;
                    break;
                }
            }
        }

        // Returns the speed recorded by whichever check set isDeviceReady.
        return isDeviceReady ? Result.Ok(discoveredSpeed) : Result.InvalidOperation<CanSpeed>("Unable to discover speed");
    }

    /// <summary>
    /// Sets the flag on every READY event, whether or not a discovery is running.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnReadyStatusReceived(EventsParser sender)
    {
        isReady.Set();
    }
}
