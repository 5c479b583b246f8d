/*
 * Pairs an outgoing command's bytes with a task that completes when the packet is marked
 * succeeded, failed or cancelled. Only the first of these calls takes effect, and later ones are
 * ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaPacket
{
    public ReadOnlyMemory<byte> Data => data;
    public Task CompletionTask => taskCompletionSource.Task;

    private readonly ReadOnlyMemory<byte> data;
    private readonly TaskCompletionSource taskCompletionSource = new TaskCompletionSource();

    public BluegigaPacket(ReadOnlyMemory<byte> data)
    {
        this.data = data;
    }

    internal void TrySetSucceeded()
    {
        taskCompletionSource.TrySetResult();
    }

    internal void TrySetFailure(Exception ex)
    {
        taskCompletionSource.TrySetException(ex);
    }

    internal void TrySetCancelled(CancellationToken ct)
    {
        taskCompletionSource.TrySetCanceled(ct);
    }
}
