/*
 * Starts ExecuteActionAsync through TaskEx.RunScheduled as soon as the view appears, with no user
 * input, and pushes the resulting ModalResult to CanGoNext. The handle returned by RunScheduled is
 * added to the disposables collection passed in for this appearance. Observers must subscribe
 * before the action finishes, because the subject replays nothing.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive.Ui;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

public abstract class AbstractExecutingViewModel : ObservableViewModel, IModalView<ModalResult>
{
    private readonly ISubject<ModalResult> canGoNextSubject;

    protected AbstractExecutingViewModel()
    {
        canGoNextSubject = new Subject<ModalResult>();
    }

    public IObservable<ModalResult> CanGoNext => canGoNextSubject;

    protected override void OnViewAppeared(ICollection<IDisposable> disposables)
    {
        TaskEx.RunScheduled(TaskEx.DefaultFactory, ExecuteWhenActionExecuted, TaskCreationOptions.None)
              .DisposeWith(disposables);
    }

    private async Task ExecuteWhenActionExecuted(CancellationToken cancellationToken)
    {
        // If the action throws, the await rethrows and no result is pushed.
        var result = await ExecuteActionAsync(cancellationToken);
        canGoNextSubject.OnNext(result);
    }

    protected abstract Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken);
}
