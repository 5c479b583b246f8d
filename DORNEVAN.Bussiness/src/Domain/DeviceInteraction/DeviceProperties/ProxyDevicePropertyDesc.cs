/*
 * Wraps one observable device property so its source can be swapped while subscribers keep a
 * single WatchChanges stream. A BehaviorSubject holds the current source's change stream, and
 * Switch forwards only the latest one. A new subscriber therefore starts on the current source,
 * and existing subscribers move over on UpdateSource.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

internal class ProxyDevicePropertyDesc<TValue> : IDevicePropertyDesc<TValue>, IDisposable
{
    public IObservable<TValue> WatchChanges { get; }
    /// <summary>
    /// Read through to the current source on every access, not cached.
    /// </summary>
    public TValue Value => source.Value;

    private IDevicePropertyDesc<TValue> source;
    private readonly BehaviorSubject<IObservable<TValue>> watchChangesSubject;
    private readonly IDisposable connectableDisposable;

    public ProxyDevicePropertyDesc(IDevicePropertyDesc<TValue> source)
    {
        this.source = source ?? throw new ArgumentNullException(nameof(source));
        watchChangesSubject = new BehaviorSubject<IObservable<TValue>>(source.WatchChanges);
        WatchChanges = watchChangesSubject.Switch();

        connectableDisposable = watchChangesSubject.Publish().Connect();
    }

    public void Dispose()
    {
        connectableDisposable.Dispose();
        watchChangesSubject.OnCompleted();
        watchChangesSubject.Dispose();
    }

    public void UpdateSource(IDevicePropertyDesc<TValue> source)
    {
        // The field is set before OnNext so that a subscriber reading Value while handling the
        // switch already sees the new source.
        this.source = source;
        watchChangesSubject.OnNext(source.WatchChanges);
    }
}
