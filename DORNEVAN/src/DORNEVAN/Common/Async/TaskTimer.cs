namespace DORNEVAN.Common.Async;

/// <summary>
/// A periodic timer read as a sequence of tasks: the n-th task completes at the n-th tick.
/// </summary>
public interface ITaskTimer : IEnumerable<Task>, IDisposable
{
}

/// <summary>
/// Ticks every period (milliseconds), the first one the given delay after <see cref="Start"/>;
/// disposing cancels the tasks still waiting.
/// </summary>
public sealed class TaskTimer : ITaskTimer
{
    private readonly int period;
    private readonly CancellationTokenSource cts = new();
    private long firstTick;

    public TaskTimer(int period) => this.period = period;

    public ITaskTimer Start(int delay = 0)
    {
        firstTick = Environment.TickCount64 + delay;
        return this;
    }

    public IEnumerator<Task> GetEnumerator()
    {
        for (long n = 0; ; n++)
        {
            var wait = firstTick + n * period - Environment.TickCount64;
            yield return wait > 0 ? Task.Delay(TimeSpan.FromMilliseconds(wait), cts.Token) : Task.CompletedTask;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() => cts.Cancel();
}
