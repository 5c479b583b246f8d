/*
 * Error view for the update flow. It displays a fixed error description and offers two exits:
 * dismiss yields Unit, and try again yields the UpdateInfo given at construction. Both commands
 * and the property are created once and registered through RegisterSubscription.
 */
using System.Reactive;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateInformationViewModel : ObservableViewModel
{
    public UpdateInformationViewModel(UpdateInfo updateInfo, string errorDescription)
    {
        // The description is stored as passed, and a null string is not rejected.
        ErrorDescription = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(errorDescription, PropertyMode.Multicast)
                                          .DisposeWithin(RegisterSubscription);

        DismissCommand = CommandFactory.FromFunc(() => Unit.Default)
                                       .DisposeWithin(RegisterSubscription);

        // Returns the captured UpdateInfo, which can then be fed back into the download step.
        TryAgainCommand = CommandFactory.FromFunc(() => updateInfo)
                                        .DisposeWithin(RegisterSubscription);
    }

    public IObservableOneWayProperty<string> ErrorDescription { get; }
    public IAsyncRelayCommand<Unit, Unit> DismissCommand { get; }
    public IAsyncRelayCommand<Unit, UpdateInfo> TryAgainCommand { get; }
}
