using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace DORNEVAN.Reactive.Notifiers;

/// <summary>
/// Busy while at least one process started by ProcessStart is not yet disposed, or while IsBusy is
/// set by hand. A new observer gets the current state at once, then each change; PropertyChanged for
/// IsBusy is raised on the scheduler.
/// </summary>
public sealed class BusyNotifier : IObservable<bool>, INotifyPropertyChanged, IDisposable
{
    private static readonly PropertyChangedEventArgs IsBusyChangedArgs = new(nameof(IsBusy));

    private readonly BehaviorSubject<bool> subject;
    private readonly IScheduler scheduler;
    private readonly Lock gate = new();
    private int processCount;
    private bool isBusy;

    public BusyNotifier(IScheduler scheduler)
    {
        this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        subject = new BehaviorSubject<bool>(false);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsBusy
    {
        get => isBusy;
        set
        {
            if (isBusy == value) return;
            isBusy = value;
            subject.OnNext(value);
            scheduler.Schedule(() => PropertyChanged?.Invoke(this, IsBusyChangedArgs));
        }
    }

    /// <summary>
    /// The first running process turns IsBusy on; disposing the last one turns it off.
    /// </summary>
    public IDisposable ProcessStart()
    {
        lock (gate)
        {
            if (processCount++ == 0) IsBusy = true;
        }

        return Disposable.Create(() =>
        {
            lock (gate)
            {
                if (--processCount == 0) IsBusy = false;
            }
        });
    }

    public IDisposable Subscribe(IObserver<bool> observer) => subject.Subscribe(observer);

    /// <summary>
    /// Completes the observers; a change made afterwards reaches nobody.
    /// </summary>
    public void Dispose() => subject.OnCompleted();
}
