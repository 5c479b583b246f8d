/*
 * Tracks which setting view models currently report unsaved changes, and publishes whether any do.
 * StartTracking subscribes to each view model's HasChangesInside stream, keyed by its sidecar
 * unique name. A true value adds the view model to an internal collection, and a false value
 * removes it. Add and remove notifications from that collection are observed on the main-thread
 * scheduler; they adjust a counter and push a boolean through a subject that starts at false.
 * StopTracking and Cleanup dispose per-setting subscriptions. Dispose runs Cleanup first, then
 * releases the collection, the subject and the collection-change subscriptions.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

using System.Reactive.Linq;
using System.Reactive.Subjects;

using System.Collections.Generic;
using DORNEVAN.Common.Async;
using Reactive;
using Sidecar;
using Sidecar.Tags;
using System.Reactive.Disposables;
using DORNEVAN.Common.Threading;
using Reactive.Ui;

public class DefaultSettingsChangeTracker : ISettingsChangeTracker
{
    /// <summary>
    /// Each value is the HasChangesInside subscription for one unique name, so a name has at most
    /// one live subscription.
    /// </summary>
    private readonly Dictionary<SettingUniqueName, IDisposable> trackingCollection;
    private readonly ObservableTwoWayCollection<SettingRepresentationalViewModel> trackingChangeableCollection;
    /// <summary>
    /// As a BehaviorSubject, it replays the latest value to each new subscriber, so late
    /// subscribers still learn the current state.
    /// </summary>
    private readonly ISubject<bool> changedSettingsObservable;
    
    public IObservable<bool> ChangedSettingsObservable => changedSettingsObservable;
    public bool IsDisposed { get; private set; }

    private readonly CompositeDisposable disposables = new();
    private volatile int trackingReferences;

    public DefaultSettingsChangeTracker()
    {
        trackingCollection = new Dictionary<SettingUniqueName, IDisposable>();

        trackingChangeableCollection = new ObservableTwoWayCollection<SettingRepresentationalViewModel>(TaskEx.MainThreadContext)
            .DisposeWith(disposables);

        changedSettingsObservable = new BehaviorSubject<bool>(false)
            .DisposeWith(disposables);

        trackingChangeableCollection.ObserveAddChanged()
            .ObserveOn(TaskEx.MainThreadScheduler)
            .Subscribe(v =>
            {
                var positiveCount = Interlocked.Increment(ref trackingReferences)+1;
                changedSettingsObservable.OnNext(positiveCount > 0);
            })
            .DisposeWith(disposables);

        trackingChangeableCollection.ObserveRemoveChanged()
            .ObserveOn(TaskEx.MainThreadScheduler)
            .Subscribe(v =>
            {
                // Each removal lowers the counter and publishes whether it is still above zero;
                // for example, going from 1 to 0 emits false.
                var positiveCount = Interlocked.Decrement(ref trackingReferences);
                changedSettingsObservable.OnNext(positiveCount > 0);
            })
            .DisposeWith(disposables);
    }

    public void Dispose()
    {
        if (IsDisposed)
        {
            return;
        }

        // OnDispose runs before IsDisposed is set, so the Cleanup call inside it passes its
        // disposed check instead of throwing.
        OnDispose();
        IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    protected virtual void OnDispose()
    {
        Cleanup();
        disposables.Dispose();
    }

    public void StartTracking(SettingRepresentationalViewModel viewModel)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(DefaultSettingsChangeTracker));
        }
        if (viewModel is null)
        {
            throw new ArgumentNullException(nameof(viewModel));
        }
        var uniqueName = viewModel.Sidecar.UniqueName;
        // A view model whose unique name is already tracked is ignored, even if it is a different
        // instance.
        if (trackingCollection.ContainsKey(uniqueName))
        {
            return;
        }
        trackingCollection[uniqueName] = viewModel.HasChangesInside.
            ObserveOn(TaskEx.MainThreadScheduler).
            Subscribe(value =>
            {
                // The Contains checks keep each view model in the changed collection at most once,
                // so repeated true or false values raise no extra add or remove notifications.
                if (value)
                {
                    if (!trackingChangeableCollection.Contains(viewModel))
                    {
                        trackingChangeableCollection.Add(viewModel);
                    }
                }
                else
                {
                    if (trackingChangeableCollection.Contains(viewModel))
                    {
                        trackingChangeableCollection.Remove(viewModel);
                    }
                }
            });
    }

    public void StopTracking(SettingRepresentationalViewModel viewModel)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(DefaultSettingsChangeTracker));
        }
        if (viewModel is null)
        {
            throw new ArgumentNullException(nameof(viewModel));
        }
        var uniqueName = viewModel.Sidecar.UniqueName;
        if (!trackingCollection.TryGetValue(uniqueName, out var subscriber))
        {
            return;
        }
        // Ending the subscription first stops this view model's HasChangesInside values from
        // reaching the callback before it is removed below.
        subscriber.Dispose();

        if (trackingChangeableCollection.Contains(viewModel))
        {
            trackingChangeableCollection.Remove(viewModel);
        }
        trackingCollection.Remove(uniqueName);
    }
    public void Cleanup()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(DefaultSettingsChangeTracker));
        }
        trackingChangeableCollection.ClearOnScheduler();
        // Every per-setting subscription is disposed before the dictionary is emptied, so no
        // subscription outlives its entry.
        foreach (var subscriber in trackingCollection)
        {
            subscriber.Value.Dispose();
        }
        trackingCollection.Clear();
    }

    public IEnumerable<SettingRepresentationalViewModel> GetChangedViewModels()
    {
        // Returns an array copy, so callers can iterate it while the tracked collection keeps
        // changing.
        return trackingChangeableCollection.ToArray();
    }

    public bool HasTrackingChanges()
    {
        return trackingChangeableCollection.Count > 0;
    }
}
