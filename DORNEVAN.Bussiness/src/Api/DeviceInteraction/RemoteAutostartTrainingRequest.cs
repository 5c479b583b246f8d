/*
 * Query whose only reachable instance is Default, carrying device timings with a 2000 ms
 * wait-for-response timeout.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class RemoteAutostartTrainingRequest : IQuery<Result>
{
    private const int DefaultTimeoutForAutostartLearning = 2000;

    public readonly DeviceTimings Timings;

    /// <summary>
    /// Must stay above Default. Static initializers run in text order, so if it were moved below,
    /// Default would be built with null and the constructor would throw.
    /// </summary>
    private static readonly DeviceTimings DefaultDeviceTimings = new DeviceTimings()
    {
        WaitResponseTimeout = TimeSpan.FromMilliseconds(DefaultTimeoutForAutostartLearning)
    };

    public static RemoteAutostartTrainingRequest Default { get; } =
        new RemoteAutostartTrainingRequest
        (
            DefaultDeviceTimings
        );

    private RemoteAutostartTrainingRequest(
        DeviceTimings? timings)
    {
        Timings = timings ?? throw new ArgumentNullException(nameof(timings));
    }
}
