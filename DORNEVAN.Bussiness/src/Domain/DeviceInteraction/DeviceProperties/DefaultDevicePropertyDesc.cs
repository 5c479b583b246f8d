/*
 * Holds a mutable device property value and pushes each assignment to subscribers through a
 * BehaviorSubject, so a new subscriber first receives the latest value. The hash code and the text
 * form both follow the current Value.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public sealed class DefaultDevicePropertyDesc<TValue> : IDevicePropertyDesc<TValue>, IDevicePropertyDesc, IDisposable 
{

    public sealed override int GetHashCode()
        => Value?.GetHashCode() ?? 0;

    public sealed override string ToString()
        => Value?.ToString() ?? "";

    public DefaultDevicePropertyDesc(TValue initialValue) {
        // Goes through the setter, so the subject's default seed is replaced by initialValue at
        // once.
        Value = initialValue;
    }

    public DefaultDevicePropertyDesc()
        : this(default!)
    { }

    private TValue? value;

    private readonly BehaviorSubject<TValue?> valueSubject = new(default);

    public IObservable<TValue?> WatchChanges
        => valueSubject.AsObservable();

    public TValue? Value {
        get => value;
        set {
            this.value = value;
            valueSubject.OnNext(this.value);
        }
    }

    public void Dispose() {
        valueSubject.OnCompleted();
        valueSubject.Dispose();
    }

}
