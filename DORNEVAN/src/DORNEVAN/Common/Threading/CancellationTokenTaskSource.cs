namespace DORNEVAN.Common.Threading;

/// <summary>
/// A task that is cancelled when the token is; Dispose stops listening to the token.
/// </summary>
public sealed class CancellationTokenTaskSource<T> : IDisposable
{
    private readonly CancellationTokenRegistration registration;

    public CancellationTokenTaskSource(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            Task = System.Threading.Tasks.Task.FromCanceled<T>(cancellationToken);
            return;
        }

        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        registration = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken), useSynchronizationContext: false);
        Task = tcs.Task;
    }

    public Task<T> Task { get; }

    public void Dispose() => registration.Dispose();
}
