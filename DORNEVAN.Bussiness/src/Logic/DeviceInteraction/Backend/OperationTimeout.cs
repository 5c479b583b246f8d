using System.Diagnostics;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// A deadline started at construction; Timeout.InfiniteTimeSpan never expires.
/// </summary>
internal readonly struct OperationTimeout(TimeSpan timeout)
{
    private readonly long startedAt = Stopwatch.GetTimestamp();

    public bool IsInfinite => timeout == Timeout.InfiniteTimeSpan;

    public bool IsExpired => !IsInfinite && Stopwatch.GetElapsedTime(startedAt) >= timeout;
}
