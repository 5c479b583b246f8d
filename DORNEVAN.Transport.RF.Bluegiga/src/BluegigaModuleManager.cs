/*
 * Keeps a serial link to a Bluegiga module alive in a background loop and writes queued command
 * packets to it one at a time. The constructor starts Maintain, which takes the first port the
 * enumerator reports, attaches the BGLib data stream, opens the port and then drains the shared
 * queue until the port closes or cancellation is requested. PostAsync enqueues a packet and awaits
 * its completion, which the loop signals after each write. A linked token fails the packet on
 * timeout or cancellation. Every status change goes through ChangeStatus, which also sets or
 * resets the ready event that WaitForConnectionReady awaits.
 */
using System.Collections.Concurrent;

using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaModuleManager
    : IAsyncDisposable
{
    /// <summary>
    /// Short pause that gives the loop a chance to reach Ready before a caller falls back to
    /// waiting on the event.
    /// </summary>
    private static readonly TimeSpan DelayBeforeCheckModule = TimeSpan.FromMilliseconds(10);
    /// <summary>
    /// Settling time added when Ready is only seen after the quick checks, before callers go on.
    /// </summary>
    private static readonly TimeSpan DelayBeforeContinue = TimeSpan.FromMilliseconds(1000);

    private readonly ICommunicationEnumerator communicationEnumerator;
    private readonly BGLibDataStream bglibDataStream;
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Set when the status becomes Ready and reset on any other status change.
    /// </summary>
    private readonly InterlockedManualResetEvent deviceReadyEvent = new InterlockedManualResetEvent(initialState: false);
    /// <summary>
    /// Filled by PostAsync callers on any thread and emptied only by the Maintain loop. Packets
    /// still queued when a session ends are failed.
    /// </summary>
    private readonly ConcurrentQueue<BluegigaPacket> queue = new ConcurrentQueue<BluegigaPacket>();
    private readonly Task maintainerTask;
    /// <summary>
    /// Read from callers' threads and written by the loop, so it is stored through atomic helpers.
    /// </summary>
    private BluegigaModuleStatus CurrentStatus { get => AtomicEnum.Get(ref currentStatus); set => AtomicEnum.Set(ref currentStatus, value); }
    private EnumWrapper<BluegigaModuleStatus> currentStatus = new EnumWrapper<BluegigaModuleStatus>(BluegigaModuleStatus.Starting);

    public event EventHandler<BluegigaModuleStatusEventArgs>? ModuleStatus;

    public BluegigaModuleManager(ICommunicationEnumerator communicationEnumerator, BGLibDataStream bglibDataStream)
    {
        this.communicationEnumerator = communicationEnumerator;
        this.bglibDataStream = bglibDataStream;
        // The loop starts during construction; DisposeAsync awaits this task before disposing the
        // token source.
        this.maintainerTask = TaskEx.Run(TaskEx.DefaultFactory, Maintain);
    }

    public async ValueTask DisposeAsync()
    {
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            await cancellationTokenSource.CancelAsync();
        }
        await this.maintainerTask.ConfigureAwait(false);
        this.cancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Returns at once if the status is Ready. Otherwise it checks again after a 10 ms delay, then
    /// after a yield, and finally waits on the ready event. Both of the slower paths add the
    /// one-second settle delay.
    /// </summary>
    public async ValueTask<Result> WaitForConnectionReady(CancellationToken cancellationToken)
    {
        if (CurrentStatus == BluegigaModuleStatus.Ready)
        {
            return Result.Ok();
        }

        // CancellationToken.None keeps this short delay from being cancelled.
        await Task.Delay(DelayBeforeCheckModule, CancellationToken.None);
        if (CurrentStatus == BluegigaModuleStatus.Ready)
        {
            return Result.Ok();
        }

        await Task.Yield();

        if (CurrentStatus == BluegigaModuleStatus.Ready)
        {
            await TaskEx.ToResult(Task.Delay(BluegigaModuleManager.DelayBeforeContinue, cancellationToken), ignore: true);
            return Result.Ok();
        }

        var result = await this.deviceReadyEvent.WaitAsync(cancellationToken);

        if (result )
        {
            return await TaskEx.ToResult(Task.Delay(BluegigaModuleManager.DelayBeforeContinue, cancellationToken), ignore: true);
        }

        // A failed event wait, for example after cancellation, is handed back unchanged.
        return result;
    }

    /// <summary>
    /// Rejects cancelled tokens and empty commands, waits for Ready when needed, then queues the
    /// packet and awaits the loop's verdict.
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
            var waitResult = await this.WaitForConnectionReady(cancellationToken);
            if (!waitResult)
            {
                return new InvalidOperationException("Unable to post data to device (on waiting device ready)", waitResult.Exception);
            }
        }

        var packet = new BluegigaPacket(command);
        // A linked source lets the timeout cancel this post without touching the caller's token.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // On timeout or caller cancellation the packet fails with OperationCanceledException. If
        // the loop has already completed the packet, TrySetFailure does nothing.
        using var ctsRegistration = cts.Token.Register(static (obj, ct) =>
        {
            if (obj is BluegigaPacket packet)
            {
                packet.TrySetFailure(new OperationCanceledException(ct));
            }
        }, packet);

        queue.Enqueue(packet);

        // The timer starts after enqueueing, so the timeout covers both queueing and writing. For
        // example, with 500 ms a packet still queued at 500 ms fails, and the loop's later
        // TrySetSucceeded is ignored.
        cts.CancelAfter(timeout);

        return await TaskEx.ToResult(BluegigaPacket.CreateValueTask(packet), ignore: true);
    }

    private async Task Maintain(CancellationToken cancellationToken)
    {
        var deviceHasBeenFound = false;
        while (!cancellationToken.IsCancellationRequested)
        {
            // Only the first reported port is used; null means no port was found this round.
            var si = await this.communicationEnumerator.PullAllAsync().FirstOrDefaultAsync(CancellationToken.None);

            if (si == null)
            {
                // Lost is reported if a port was seen in an earlier round, otherwise NotFound. The
                // flag is then cleared, so the next empty round reports NotFound.
                ChangeStatus(deviceHasBeenFound ? BluegigaModuleStatus.Lost : BluegigaModuleStatus.NotFound);
                deviceHasBeenFound = false;
                await Task.Delay(10);
                continue;
            }

            var bgPort = new DotNetCommunication(si);
            deviceHasBeenFound = true;
            bgPort.RegisterDataStream(bglibDataStream);
            ChangeStatus(BluegigaModuleStatus.Found);
            // A failed open leaves the status at Found and retries after 10 ms.
            if (!(await bgPort.OpenAsync(cancellationToken)))
            {
                await Task.Delay(10);
                continue;
            }
            ChangeStatus(BluegigaModuleStatus.Ready);

            BluegigaPacket packet;

            while (bgPort.IsOpened && !cancellationToken.IsCancellationRequested)
            {
                var found = this.queue.TryDequeue(out packet);
                if (!found)
                {
                    // Ten more tries before spinning; the spin ends when the port closes, something
                    // is queued or cancellation is requested.
                    for (var i = 0; i < 10; i++)
                    {
                        found = this.queue.TryDequeue(out packet);
                        if (found)
                        {
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Blocks this thread with no timeout until the port closes, a packet
                        // arrives or cancellation is requested.
                        SpinWait.SpinUntil(() => !bgPort.IsOpened || !this.queue.IsEmpty || cancellationToken.IsCancellationRequested);
                    }
                }

                if (found)
                {
                    // Any write failure ends the session. The port is closed, the remaining
                    // packets are failed, and the outer loop searches for a port again.
                    var result = await bgPort.WriteAsync(packet, cancellationToken);
                    if (!result)
                    {
                        if (result.ErrorIs<OperationCanceledException>())
                        {
                            packet.TrySetFailure(new OperationCanceledException(cancellationToken));
                            break;
                        }
                        packet.TrySetFailure(result.Exception!);
                        break;
                    }
                    packet.TrySetSucceeded();
                }
            }

            ChangeStatus(BluegigaModuleStatus.Closing);

            // Fails leftover packets so their callers are not left waiting for their timeout.
            while (this.queue.TryDequeue(out packet))
            {
                packet.TrySetFailure(new OperationCanceledException("Command has been cancelled"));
            }

            if (bgPort.IsOpened)
            {
                await bgPort.CloseAsync();
            }
            if (!bgPort.IsDisposed)
            {
                await bgPort.DisposeAsync();
            }
            ChangeStatus(BluegigaModuleStatus.Closed);
        }
    }

    /// <summary>
    /// Does nothing when the status is unchanged. The ready event is updated before the filter, so
    /// a move between NotFound and Lost still resets it but raises no event.
    /// </summary>
    private void ChangeStatus(BluegigaModuleStatus status)
    {
        var @event = this.ModuleStatus;
        var currentStatus = this.CurrentStatus;
        if (status != currentStatus)
        {
            if (status == BluegigaModuleStatus.Ready)
            {
                this.deviceReadyEvent.Set();
            }
            else
            {
                this.deviceReadyEvent.Reset();
            }
            if (currentStatus is BluegigaModuleStatus.NotFound or BluegigaModuleStatus.Lost && status is BluegigaModuleStatus.NotFound or BluegigaModuleStatus.Lost)
            {
                return;
            }
            @event?.Invoke(this, new BluegigaModuleStatusEventArgs(status));
            this.CurrentStatus = status;
        }
    }
}
