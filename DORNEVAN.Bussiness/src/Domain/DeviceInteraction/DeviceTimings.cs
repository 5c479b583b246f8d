/*
 * Holds timing values for device operations as init-only TimeSpan properties, each defaulting to a
 * private millisecond constant; Default is one shared instance with those defaults, and callers
 * change single values through an object initializer.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Collection of default timings for device operations.
/// </summary>
/// <see cref="DeviceTimeout"/>
public sealed class DeviceTimings
{
    private const int DefaultSendTimeout = 1500;
    private const int DefaultWaitResponseTimeout = 7500;
    private const int DefaultWaitBeforeNextTry = 100;

    public TimeSpan SendTimeout { get; init; } = TimeSpan.FromMilliseconds(DefaultSendTimeout);
    public TimeSpan WaitResponseTimeout { get; init; } = TimeSpan.FromMilliseconds(DefaultWaitResponseTimeout);
    public TimeSpan WaitBeforeNextTry { get; init; } = TimeSpan.FromMilliseconds(DefaultWaitBeforeNextTry);

    public static DeviceTimings Default { get; } = new();
}
