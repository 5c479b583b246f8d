/*
 * View model that holds a mediator, checked for null at construction, and exposes no properties or
 * commands.
 */
using System;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Ui;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateApplicationRestartViewModel : ObservableViewModel
{
    private readonly MediatorService mediator;

    public UpdateApplicationRestartViewModel(MediatorService mediator)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
    }
}
