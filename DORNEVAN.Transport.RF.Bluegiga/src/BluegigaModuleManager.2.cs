/*
 * Runs a background loop that takes the first port the enumerator reports, opens it with the BGLib
 * data stream attached, and writes queued command packets to it one at a time. Callers go through
 * PostAsync, which waits for Ready status, enqueues a packet and awaits its completion, ended
 * early by the caller's token or a timeout. The loop and its callers share the queue, the status
 * field and the ready event, which ChangeStatus updates while raising ModuleStatus. When the port
 * closes, pending packets are failed, the port is closed and disposed, and the search starts
 * again.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Common.Async;
using DORNEVAN.Driver.ComPort;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaModuleManager : IAsyncDisposable
{
    /// <summary>
    /// Short pause before WaitForConnectionReady rechecks the status.
    /// </summary>
    private static readonly TimeSpan DelayBeforeCheckModule = TimeSpan.FromMilliseconds(10);
    /// <summary>
    /// Settling pause applied after the module becomes Ready on the slower paths of
    /// WaitForConnectionReady.
    /// </summary>
    private static readonly TimeSpan DelayBeforeContinue    = TimeSpan.FromMilliseconds(1000);

    public event EventHandler<BluegigaModuleStatusEventArgs>? ModuleStatus;

    private readonly CancellationTokenSource        cancellationTokenSource = new();
    private readonly ICommunicationEnumerator       communicationEnumerator;
    private readonly BGLibDataStream                bglibDataStream;
    /// <summary>
    /// Set only when the status changes to Ready and reset on any other change, so waiters wake
    /// only while the port is open.
    /// </summary>
    private readonly InterlockedManualResetEvent    deviceReadyEvent        = new(initialState: false);
    private readonly ConcurrentQueue<BluegigaPacket> queue = new();
    private readonly Task                           maintainerTask;
    /// <summary>
    /// Stored as an int so Interlocked can exchange it; the CurrentStatus property reinterprets it
    /// as the enum.
    /// </summary>
    private          int                            currentStatus;

    public BluegigaModuleManager(
        ICommunicationEnumerator    communicationEnumerator,
        BGLibDataStream             bglibDataStream)
    {
        this.communicationEnumerator = communicationEnumerator;
        this.bglibDataStream         = bglibDataStream;
        maintainerTask               = TaskEx.Run(TaskEx.DefaultFactory, Maintain);
    }

    private BluegigaModuleStatus CurrentStatus
    {
        get
        {
            Interlocked.MemoryBarrier();
            return Unsafe.As<int, BluegigaModuleStatus>(ref currentStatus);
        }
        set { _ = Interlocked.Exchange(ref currentStatus, Unsafe.As<BluegigaModuleStatus, int>(ref value)); }
    }

    /// <summary>
    /// Cancellation callback registered by PostAsync; it cancels the packet when the caller's token
    /// or the timeout fires.
    /// </summary>
    internal static void FinishPacket(object? obj, CancellationToken ct) => (obj as BluegigaPacket)?.TrySetCancelled(ct);

    /// <summary>
    /// Ready at once returns Ok with no delay, and Ready within 10 ms also returns Ok with no
    /// settling delay. Ready only after the yield adds the 1000 ms pause. Otherwise it waits on the
    /// ready event.
    /// </summary>
    public async ValueTask<Result> WaitForConnectionReady(CancellationToken cancellationToken)
    {
        if (CurrentStatus != BluegigaModuleStatus.Ready)
        {
            await Task.Delay(DelayBeforeCheckModule, CancellationToken.None);
            if (CurrentStatus != BluegigaModuleStatus.Ready)
            {
                await Task.Yield();

                if (CurrentStatus == BluegigaModuleStatus.Ready)
                {
                    await Task.Delay(DelayBeforeContinue, cancellationToken).ToResult();
                    return Result.Ok();
                }
            }
            else 
            {
                return Result.Ok();
            }
        }
        else
        {
            return Result.Ok();
        }
        
        var result = await deviceReadyEvent.WaitAsync(cancellationToken);
        // A false wait result is reported as cancellation. Otherwise the 1000 ms settling delay
        // runs, and ToResult reports whether it was cancelled.
        return !result ? new OperationCanceledException(cancellationToken) : await Task.Delay(DelayBeforeContinue, cancellationToken).ToResult();
    }

    /// <summary>
    /// Checks run in order: cancellation, then an empty command, then readiness. Only then is the
    /// packet queued.
    /// </summary>
    public async ValueTask<Result> PostAsync(ReadOnlyMemory<byte> command, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Post data to device has been cancelled", cancellationToken);
        }

        if (command.IsEmpty)
        {
            return new InvalidOperationException("Input command is empty");
        }

        if (CurrentStatus != BluegigaModuleStatus.Ready)
        {
            var waitForConnection = await WaitForConnectionReady(cancellationToken);
            if (!waitForConnection)
            {
                return new InvalidOperationException("Unable to post data to device (on waiting device ready)", waitForConnection.Exception);
            }
        }

        var packet = new BluegigaPacket(command);
        
        // Links the caller's token with the timeout. Disposing it on return also drops the
        // callback registration.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        using var r   = cts.Token.Register(static (obj, ct) => FinishPacket(obj, ct), packet);

        queue.Enqueue(packet);
        // The timeout starts after enqueueing and covers both queue time and the write. With a 2 s
        // timeout and 1.5 s spent queued, only 0.5 s remains for the write.
        cts.CancelAfter(timeout);

        // Completes when the loop marks the packet succeeded or failed, or when FinishPacket
        // cancels it.
        return await packet.CompletionTask.ToResult();
    }

    public async ValueTask DisposeAsync()
    {
        // Skips cancelling again if the token source is already cancelled, then waits for the loop
        // to finish before disposing the source.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            await cancellationTokenSource.CancelAsync();
        }

        await maintainerTask.ConfigureAwait(false);
        cancellationTokenSource.Dispose();
    }

    private async Task Maintain(CancellationToken cancellationToken)
    {
        var deviceHasBeenFound = false;
        while (!cancellationToken.IsCancellationRequested)
        {
            // Only the first reported port is used.
            var portInfo = communicationEnumerator.PullAll().FirstOrDefault();
            if (portInfo is null)
            {
                // Reports Lost if a device was seen on the previous pass, otherwise NotFound. The
                // delay ignores the token, so disposal ends the loop at the next check instead of
                // throwing.
                ChangeStatus(deviceHasBeenFound ? BluegigaModuleStatus.Lost : BluegigaModuleStatus.NotFound);
                deviceHasBeenFound = false;
                await Task.Delay(10, CancellationToken.None);
                continue;
            }

            var serialPort = new DotNetCommunication(portInfo);
            deviceHasBeenFound = true;
            serialPort.RegisterDataStream(bglibDataStream);
            ChangeStatus(BluegigaModuleStatus.Found);

            // On open failure the status stays Found and the search retries after 10 ms.
            var openResult = await serialPort.OpenAsync(cancellationToken);
            if (!openResult)
            {
                await Task.Delay(10, CancellationToken.None);
                continue;
            }

            ChangeStatus(BluegigaModuleStatus.Ready);

            // Skips initialisation to satisfy definite assignment; packet is only read when a
            // dequeue has returned true.
            Unsafe.SkipInit(out BluegigaPacket packet);

            while (serialPort.IsOpened && !cancellationToken.IsCancellationRequested )
            {
                // Tries to dequeue up to 11 times in total before falling back to spinning.
                var result = queue.TryDequeue(out packet);
                if (!result)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        result = queue.TryDequeue(out packet);
                        if (result)
                        {
                            break;
                        }
                    }
                }

                if (!result)
                {
                    // Returns when a packet arrives, the port closes or the manager is disposed.
                    SpinWait.SpinUntil(() => !serialPort.IsOpened || !queue.IsEmpty || cancellationToken.IsCancellationRequested);
                }

                // Packets already completed, for example cancelled by timeout while still queued,
                // are dropped without being written.
                if (result && !packet.CompletionTask.IsCompleted)
                {
                    var writeResult = await serialPort.WriteAsync(packet.Data, cancellationToken);
                    if (!writeResult)
                    {
                        // A cancelled write cancels the packet, and any other failure fails it.
                        // Either way the inner loop ends, which forces the port to close and the
                        // search to restart.
                        if (writeResult.ErrorIs<OperationCanceledException>())
                        {
                            packet.TrySetCancelled(cancellationToken);
                            break;
                        }

                        packet.TrySetFailure(writeResult.Exception);
                        break;
                    }

                    packet.TrySetSucceeded();
                }
            }

            ChangeStatus(BluegigaModuleStatus.Closing);
            // Fails every packet still queued so that no awaiting PostAsync call hangs on the
            // closed port.
            while (queue.TryDequeue(out packet))
            {
                packet.TrySetFailure(new OperationCanceledException("Command has been cancelled"));
            }

            if (serialPort.IsOpened)
            {
                await serialPort.CloseAsync();
            }

            if (!serialPort.IsDisposed)
            {
                await serialPort.DisposeAsync();
            }
            ChangeStatus(BluegigaModuleStatus.Closed);
        }
    }

    /// <summary>
    /// Repeated statuses are ignored. The ready event is updated before the NotFound/Lost check, so
    /// that check only suppresses the event and the store. For example, going from NotFound to Lost
    /// raises nothing and CurrentStatus stays NotFound. Handlers run on the loop's thread before
    /// the new status is stored.
    /// </summary>
    private void ChangeStatus(BluegigaModuleStatus status)
    {
        var statusDelegate = ModuleStatus;
        var prevStatus     = CurrentStatus;
        if (status == prevStatus)
        {
            return;
        }

        if (status == BluegigaModuleStatus.Ready)
        {
            deviceReadyEvent.Set();
        }
        else
        {
            deviceReadyEvent.Reset();
        }

        if (prevStatus is BluegigaModuleStatus.NotFound or BluegigaModuleStatus.Lost
            && status is BluegigaModuleStatus.NotFound or BluegigaModuleStatus.Lost)
        {
            return;
        }

        statusDelegate?.Invoke(this, new BluegigaModuleStatusEventArgs(status));
        CurrentStatus = status;
    }
}
