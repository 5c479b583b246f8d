namespace DORNEVAN.Common.Async;

public static class WaitHandleExtensions
{
    /// <summary>
    /// True when the handle is signalled within the timeout, false on timeout or cancellation.
    /// </summary>
    public static async Task<bool> ToTask(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var registration = ThreadPool.RegisterWaitForSingleObject(handle,
            static (state, timedOut) => ((TaskCompletionSource<bool>)state!).TrySetResult(!timedOut),
            tcs, timeout, executeOnlyOnce: true);
        // Cancellation completes the wait with false rather than an exception. The registration is
        // disposed when the method returns.
        await using var cancellation = cancellationToken.Register(() => tcs.TrySetResult(false));
        try
        {
            return await tcs.Task.ConfigureAwait(false);
        }
        finally
        {
            // Unregistering stops the thread-pool wait when cancellation finished first.
            registration.Unregister(null);
        }
    }
}
