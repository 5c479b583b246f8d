using System.Runtime.CompilerServices;
using System.Threading.Tasks.Sources;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// One-shot completion for a queued write. The awaiting sender gets whichever outcome is signalled
/// first: success, failure or cancellation.
/// </summary>
internal sealed class BluegigaPacket : IValueTaskSource
{
    private readonly ReadOnlyMemory<byte> data;
    /// <summary>
    /// Reset only when the pool takes the packet back; the reset moves its version on, so each use
    /// backs a single ValueTask.
    /// </summary>
    private ManualResetValueTaskSourceCore<bool> valueTaskSource;
    private int completed;

    public bool IsEmpty { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => data.IsEmpty; }

    public BluegigaPacket(ReadOnlyMemory<byte> data)
    {
        this.data = data;
        // Continuations run off the completing thread, so the sender's code does not hold up the
        // write loop.
        this.valueTaskSource.RunContinuationsAsynchronously = true;
    }

    public static ValueTask CreateValueTask(BluegigaPacket packet)
    {
        var token = packet.valueTaskSource.Version;
        return new ValueTask(packet, token);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator ReadOnlyMemory<byte>(BluegigaPacket self) => self.data;

    internal void TrySetSucceeded()
    {
        // Timeout, caller cancellation and the write may race. The flag lets only the first set
        // the core, which throws if set twice.
        if (Interlocked.Exchange(ref this.completed, 1) == 0)
        {
            this.valueTaskSource.SetResult(true);
        }
    }

    internal void TrySetFailure(Exception ex)
    {
        if (Interlocked.Exchange(ref this.completed, 1) == 0)
        {
            this.valueTaskSource.SetException(ex);
        }
    }

    /// <summary>
    /// Clears the outcome of the last use before the pool hands the packet out again.
    /// </summary>
    internal void Reset()
    {
        this.valueTaskSource.Reset();
        this.completed = 0;
    }

    #region BluegigaPacket<--->ValueTaskSource impelmentation

    void IValueTaskSource.GetResult(short token) => this.valueTaskSource.GetResult(token);

    ValueTaskSourceStatus IValueTaskSource.GetStatus(short token) => this.valueTaskSource.GetStatus(token);

    void IValueTaskSource.OnCompleted(Action<object?> continuation, object? state, short token, ValueTaskSourceOnCompletedFlags flags)
        => this.valueTaskSource.OnCompleted(continuation, state, token, flags);

    #endregion BluegigaPacket<--->ValueTaskSource impelmentation
}
