/*
 * Probes for a working bus speed by walking a fixed list of speeds. Each round sends test messages
 * and then queries the device state, using command objects that share one communication channel,
 * parser and logger. The caller gets only Ok or a failed result; no speed value is returned.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.Internal.Commands;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class DeviceSpeedAcquirer
{
    private readonly IAsyncCommunication communication;
    private readonly EventsParser eventsParser;
    private readonly ILogger logger;

    /// <summary>
    /// Ordered fastest to slowest. The outer loop in DiscoverAsync takes its round count from this
    /// list, ten entries.
    /// </summary>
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

    public DeviceSpeedAcquirer(
        IAsyncCommunication communication,
        EventsParser eventsParser,
        ILogger logger
    )
    {
        this.communication = communication;
        this.eventsParser = eventsParser;
        this.logger = logger;
    }

    public async ValueTask<Result> DiscoverAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        GetCurrentStateCommand getCurrentStateCommand =
            new(communication, eventsParser, logger);
        CanTestMessageCommand canTestMessageCommand =
            new(communication, eventsParser, logger);

        bool speedDiscovered = false;

        foreach (CanSpeed speed in availableCanSpeeds)
        {
            // Sends up to ten test messages with a 50 ms timeout each. The first success marks the
            // speed found but only leaves this inner loop, so the state query below still runs.
            for (int i = 0; i < 10; i++)
            {
                if((
                    await canTestMessageCommand
                        .ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken)
                        .FreeContext())
                    .IsSuccess)
                {
                    speedDiscovered = true;
                    break;
                }
            }

            var result =
                await getCurrentStateCommand
                    .ExecuteAsync(TimeSpan.FromMilliseconds(50), cancellationToken)
                    .FreeContext();
            // Only a successful state reply with a known speed ends the outer loop. At worst the
            // method runs ten rounds of eleven commands each.
            if (result.IsSuccess && result.Value != CanSpeed.Unknown)
            {
                speedDiscovered = true;
                break;
            }
        }

        if (speedDiscovered)
        {
            return Result.Ok();
        }

        return Result.InvalidOperation("Unable to discover speed");
    }
}
