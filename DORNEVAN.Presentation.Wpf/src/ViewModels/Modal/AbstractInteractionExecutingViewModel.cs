/*
 * Button-driven modal that awaits the subclass's OnUserInteracted on each press and pushes the
 * resulting ModalResult to CanGoNext. Disappearing completes the subject, so results arriving
 * later are ignored. Each press produces one value, so repeated presses can push several results
 * to the same observers.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

public abstract class AbstractInteractionExecutingViewModel : ObservableViewModel, IModalView<ModalResult>
{
    private readonly ISubject<ModalResult> canGoNextSubject;

    protected AbstractInteractionExecutingViewModel()
    {
        canGoNextSubject = new Subject<ModalResult>();

        OnButtonPressed = CommandFactory.FromTask<ModalResult>(ExecuteWhenButtonPressed)
                                        .DisposeWithin(RegisterSubscription);
    }

    public IObservable<ModalResult> CanGoNext => canGoNextSubject;

    public IAsyncRelayCommand<Unit, ModalResult> OnButtonPressed { get; }

    protected override void OnViewDisappeared()
    {
        canGoNextSubject.OnCompleted();
    }

    private async Task<ModalResult> ExecuteWhenButtonPressed(CancellationToken cancellationToken)
    {
        // The abstract hook receives the command's token, and its result is both pushed and
        // returned as the command's output.
        var result = await OnUserInteracted(cancellationToken);
        canGoNextSubject.OnNext(result);

        return result;
    }

    protected abstract Task<ModalResult> OnUserInteracted(CancellationToken cancellationToken);
}
