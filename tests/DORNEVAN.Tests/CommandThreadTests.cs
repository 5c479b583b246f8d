using System.Collections.Concurrent;
using System.Reactive.Subjects;
using DORNEVAN.Common.Threading;
using DORNEVAN.Reactive.Ui;
using Xunit;

namespace DORNEVAN.Tests;

// The only test that sets the process-wide main-thread context (it can be set once).
public class CommandThreadTests
{
    /// <summary>A UI thread: one thread running what is posted to its context, in order.</summary>
    private sealed class UiThreadContext : SynchronizationContext
    {
        /// <summary>
        /// Never completed, so the thread runs until the process ends; IsBackground keeps it from
        /// holding the process open.
        /// </summary>
        private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> queue = new();

        public UiThreadContext()
        {
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    callback(state);
                }
            }) { IsBackground = true };
            Thread.Start();
        }

        public Thread Thread { get; }

        /// <summary>
        /// Only Post is queued. Send is not overridden, so the base class runs it on the calling
        /// thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => queue.Add((d, state));
    }

    [Fact]
    public async Task CommandStateChangedOnAPoolThreadReachesTheButtonOnTheMainThread()
    {
        var ui = new UiThreadContext();
        var set = new TaskCompletionSource();
        // Set from inside the UI thread, so "current" is this context.
        ui.Post(_ =>
        {
            TaskEx.SetMainThreadSynchronizationContextFromCurrent();
            set.SetResult();
        }, null);
        await set.Task;

        var canExecute = new Subject<bool>();
        var gate = new TaskCompletionSource();
        using var command = CommandFactory.FromTask(canExecute, _ => gate.Task);
        var raisedOnUi = new ConcurrentQueue<bool>();
        command.CanExecuteChanged += (_, _) => raisedOnUi.Enqueue(Thread.CurrentThread == ui.Thread);

        // Raised on a pool thread, so reaching the UI thread depends on the main-thread context.
        await Task.Run(() => canExecute.OnNext(true));
        var run = Task.Run(() => command.ExecuteAsync());
        // Waits until execution has started, so the changes it raises are observed.
        while (!command.IsExecutingCommand)
        {
            await Task.Delay(10);
        }

        gate.SetResult();
        await run;
        // The raises are posted, so this polls for up to about 2 s until all three arrive.
        for (var i = 0; i < 200 && raisedOnUi.Count < 3; i++)
        {
            await Task.Delay(10);
        }

        Assert.Equal([true, true, true], raisedOnUi);
    }
}
