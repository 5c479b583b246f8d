namespace DORNEVAN.Common.Async;

/// <summary>
/// A manual-reset event awaited without blocking a thread. Set releases every waiter and stays
/// signalled until Reset.
/// </summary>
public sealed class InterlockedManualResetEvent
{
    private TaskCompletionSource<bool> signal = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public InterlockedManualResetEvent(bool initialState)
    {
        if (initialState)
            signal.TrySetResult(true);
    }

    public void Set() => Volatile.Read(ref signal).TrySetResult(true);

    public void Reset()
    {
        var current = Volatile.Read(ref signal);
        if (current.Task.IsCompleted)
            Interlocked.CompareExchange(ref signal, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously), current);
    }

    /// <summary>
    /// True when the event is signalled now; never waits.
    /// </summary>
    public bool TryWaitOnce() => Volatile.Read(ref signal).Task.IsCompleted;

    /// <summary>
    /// True once the event is signalled, false when the token is cancelled first.
    /// </summary>
    public async ValueTask<bool> WaitAsync(CancellationToken cancellationToken = default)
    {
        var task = Volatile.Read(ref signal).Task;
        if (task.IsCompleted)
            return true;

        try
        {
            return await task.WaitAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }
}
