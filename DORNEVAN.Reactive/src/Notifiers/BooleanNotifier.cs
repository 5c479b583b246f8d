using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;

namespace DORNEVAN.Reactive.Notifiers;

/// <summary>
/// A switchable flag. A new observer gets the current value at once, then each change on the thread
/// that made it; PropertyChanged for Value is raised on the scheduler.
/// </summary>
public sealed class BooleanNotifier : IObservable<bool>, INotifyPropertyChanged, IDisposable
{
    private static readonly PropertyChangedEventArgs ValueChangedArgs = new(nameof(Value));

    private readonly BehaviorSubject<bool> subject;
    private readonly IScheduler scheduler;
    private bool flag;

    public BooleanNotifier(IScheduler scheduler, bool initialValue = false)
    {
        this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        flag = initialValue;
        subject = new BehaviorSubject<bool>(initialValue);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Setting the value it already has notifies nobody.
    /// </summary>
    public bool Value
    {
        get => flag;
        set
        {
            if (flag == value) return;
            flag = value;
            subject.OnNext(value);
            scheduler.Schedule(() => PropertyChanged?.Invoke(this, ValueChangedArgs));
        }
    }

    public void TurnOn() => Value = true;

    public void TurnOff() => Value = false;

    public void SwitchValue() => Value = !Value;

    public IDisposable Subscribe(IObserver<bool> observer) => subject.Subscribe(observer);

    /// <summary>
    /// Completes the observers; a change made afterwards reaches nobody.
    /// </summary>
    public void Dispose() => subject.OnCompleted();
}
