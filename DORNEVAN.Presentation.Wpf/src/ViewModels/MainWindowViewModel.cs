/*
 * Backs the main window with two read-only streams taken straight from the shared WorkingDataSet:
 * whether the UI is blurred and the global working status. Nothing is cached here, so every
 * binding observes the same underlying properties that other code updates through the data set.
 */
using System;
using DORNEVAN.I18N;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;


namespace DORNEVAN.Presentation.Wpf.ViewModels;

public class MainWindowViewModel : ObservableViewModel
{
    private readonly WorkingDataSet workingDataSet;

    public MainWindowViewModel(
        MediatorService mediator,
        WorkingDataSet workingDataSet)
    {
        if (mediator == null)
        {
            throw new ArgumentNullException(nameof(mediator));
        }

        // Both constructor arguments are checked for null and fail with ArgumentNullException, but
        // only the data set is stored.
        this.workingDataSet = workingDataSet
            ?? throw new ArgumentNullException(nameof(workingDataSet));
    }

    public IObservableOneWayProperty<bool> IsUIBlurring => this.workingDataSet.UIBluringStatus;

    /// <summary>
    /// Each emission pairs the new status with the previous one, so a binding can react to a
    /// particular transition and not just the latest value.
    /// </summary>
    public IObservableOneWayProperty<(GlobalWorkingStatus value, GlobalWorkingStatus oldValue)>
        GlobalWorkingStatus => this.workingDataSet.GlobalWorkingStatus;
}
