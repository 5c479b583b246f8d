using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace DORNEVAN.Reactive;

/// <summary>
/// Counts ticks on the scheduler: Start emits the current count at once and then one more every
/// interval; Stop keeps the count, Reset sets it back to 0.
/// </summary>
public sealed class ObservableTimer : IObservable<long>, IDisposable
{
    private readonly Subject<long> subject = new();
    private readonly SerialDisposable timer = new();
    private readonly IScheduler scheduler;
    private long count;

    public ObservableTimer(TimeSpan interval, IScheduler scheduler)
    {
        Interval = interval;
        this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
    }

    public TimeSpan Interval { get; }

    public void Start()
    {
        // Restarting replaces a running schedule instead of adding a second one.
        timer.Disposable = scheduler.Schedule(TimeSpan.Zero, self =>
        {
            subject.OnNext(Interlocked.Increment(ref count) - 1);
            self(Interval);
        });
    }

    public void Stop() => timer.Disposable = Disposable.Empty;

    public void Reset() => Interlocked.Exchange(ref count, 0);

    public IDisposable Subscribe(IObserver<long> observer) => subject.Subscribe(observer);

    public void Dispose()
    {
        timer.Dispose();
        subject.OnCompleted();
        subject.Dispose();
    }
}
