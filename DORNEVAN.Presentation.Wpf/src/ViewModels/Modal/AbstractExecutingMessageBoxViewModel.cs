/*
 * Modal view model driven by a button. The command awaits Execute and pushes its ModalResult to
 * CanGoNext. By default Execute completes at once with ModalResult.Success, and subclasses
 * override it to do real work. Disappearing completes CanGoNext, and after that the Rx subject
 * ignores any result from a press still running.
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

public class AbstractExecutingMessageBoxViewModel : ObservableViewModel, IModalView<ModalResult>
{
    private readonly ISubject<ModalResult> canGoNextSubject;

    protected AbstractExecutingMessageBoxViewModel()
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
        // The result is pushed only after Execute completes. If it throws, nothing reaches
        // CanGoNext.
        var result = await Execute(cancellationToken);
        canGoNextSubject.OnNext(result);

        return result;
    }

    protected virtual Task<ModalResult> Execute(CancellationToken cancellationToken)
    {
        return Task.FromResult(ModalResult.Success);
    }
}
