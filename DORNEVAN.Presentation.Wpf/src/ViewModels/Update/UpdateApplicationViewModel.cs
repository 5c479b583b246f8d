/*
 * Update prompt view model. It shows the current and offered versions and lets the user choose to
 * update later or now. Both versions are fixed at construction on the main-thread scheduler. The
 * two commands tell the choice apart by result type: later yields Unit, and now yields the
 * UpdateInfo passed in.
 */
using System.Reactive;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateApplicationViewModel : ObservableViewModel
{
    public UpdateApplicationViewModel(VersionInfo currentVersion, UpdateInfo updateInfo)
    {
        CurrentVersion = new ObservableTwoWayProperty<VersionInfo>(TaskEx.MainThreadScheduler, currentVersion, PropertyMode.Multicast)
            .DisposeWithin(RegisterSubscription);

        // updateInfo must be non-null, because its Version is read here without a check.
        NewVersion = new ObservableTwoWayProperty<VersionInfo>(TaskEx.MainThreadScheduler, updateInfo.Version, PropertyMode.Multicast)
            .DisposeWithin(RegisterSubscription);

        OnUpdateLaterCommand = CommandFactory.FromFunc(() => Unit.Default)
                                             .DisposeWithin(RegisterSubscription);

        // Returns the same UpdateInfo instance captured at construction on every execution.
        OnUpdateNowCommand = CommandFactory.FromFunc(() => updateInfo)
                                           .DisposeWithin(RegisterSubscription);
    }

    public IObservableOneWayProperty<VersionInfo> CurrentVersion { get; }

    public IObservableOneWayProperty<VersionInfo> NewVersion { get; }

    public IAsyncRelayCommand<Unit, Unit> OnUpdateLaterCommand { get; }

    public IAsyncRelayCommand<Unit, UpdateInfo> OnUpdateNowCommand { get; }
}
