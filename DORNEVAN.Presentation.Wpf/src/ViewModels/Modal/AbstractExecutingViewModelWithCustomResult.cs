/*
 * Generic form of the auto-starting modal. On each view appearance it runs ExecuteActionAsync
 * through TaskEx.RunScheduled, then pushes its T result to CanGoNext. The scheduling handle goes
 * into the appearance's disposables collection. The subject replays nothing, so late observers
 * miss the result.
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

public abstract class AbstractExecutingViewModelWithCustomResult<T> : ObservableViewModel, IModalView<T>
{
    private readonly ISubject<T> canGoNextSubject;

    protected AbstractExecutingViewModelWithCustomResult()
    {
        canGoNextSubject = new Subject<T>();
    }

    public IObservable<T> CanGoNext => canGoNextSubject;

    protected override void OnViewAppeared(ICollection<IDisposable> disposables)
    {
        TaskEx.RunScheduled(TaskEx.DefaultFactory, ExecuteWhenActionExecuted, TaskCreationOptions.None)
              .DisposeWith(disposables);
    }

    private async Task ExecuteWhenActionExecuted(CancellationToken cancellationToken)
    {
        // A result is pushed only when the awaited action completes. An exception skips OnNext.
        var result = await ExecuteActionAsync(cancellationToken);
        canGoNextSubject.OnNext(result);
    }

    protected abstract Task<T> ExecuteActionAsync(CancellationToken cancellationToken);
}
