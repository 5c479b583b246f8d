using DORNEVAN.Common.Threading;

namespace DORNEVAN.Common.Async;

public static class ValueTaskEx
{
    /// <summary>
    /// Completes when both tasks have finished, with both results.
    /// </summary>
    public static async ValueTask<(T1, T2)> WhenAll<T1, T2>(ValueTask<T1> task1, ValueTask<T2> task2)
    {
        if (task1.IsCompletedSuccessfully && task2.IsCompletedSuccessfully)
            return (task1.Result, task2.Result);

        return await TaskEx.WhenAll(task1.AsTask(), task2.AsTask()).ConfigureAwait(false);
    }
}
