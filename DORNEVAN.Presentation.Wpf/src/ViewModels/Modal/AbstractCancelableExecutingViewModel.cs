/*
 * Runs a start operation on a background scheduler when the view appears, and lets a button cancel
 * it and run a cancel operation instead. Both paths report their TResult through CanGoNext.
 * CanGoNext is completed when the view disappears. One token source links the two paths: pressing
 * the button cancels it, and that suppresses a start result that arrives afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

public abstract class AbstractCancelableExecutingViewModel<TResult> : ObservableViewModel, IModalView<TResult>
{
    /// <summary>
    /// Created once and never reset. After the first button press, any later start run still
    /// executes but never pushes its result.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource;
    private readonly ISubject<TResult> canGoNextSubject;

    protected AbstractCancelableExecutingViewModel()
    {
        cancellationTokenSource = new CancellationTokenSource();
        // A plain Subject replays nothing, so only observers already subscribed to CanGoNext see a
        // result.
        canGoNextSubject        = new Subject<TResult>();

        OnButtonPressed = CommandFactory.FromTask<TResult>(ExecuteWhenButtonPressed)
                                        .DisposeWithin(RegisterSubscription);
    }

    public IObservable<TResult> CanGoNext => canGoNextSubject;

    public IAsyncRelayCommand<Unit, TResult> OnButtonPressed { get; }

    protected override void OnViewAppeared(ICollection<IDisposable> disposables)
    {
        TaskEx.BackgroundReactiveScheduler
           .ScheduleAsync(ExecuteWhenStartExecute)
           .DisposeWithin(RegisterShortLifeSubscription);
    }

    protected override void OnViewDisappeared()
    {
        // An Rx subject ignores OnNext after OnCompleted, so a start or cancel result that
        // finishes after the view disappears is dropped.
        canGoNextSubject.OnCompleted();
    }

    private async Task<TResult> ExecuteWhenStartExecute(IScheduler scheduler, CancellationToken cancellationToken)
    {
        var result = await TaskEx.Run(OnStartExecute, cancellationTokenSource.Token);
        // Checked after the await, so a button press during the start work keeps its result from
        // being pushed.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            canGoNextSubject.OnNext(result);
        }

        return result;
    }

    protected abstract Task<TResult> OnStartExecute(CancellationToken cancellationToken);

    protected abstract Task<TResult> OnCancelExecute(CancellationToken cancellationToken);

    private async Task<TResult> ExecuteWhenButtonPressed(CancellationToken cancellationToken)
    {
        // Cancel runs before the cancel work starts, so a start run still in progress cannot push
        // its result. If the start result was already pushed, observers get it and then the cancel
        // result.
        cancellationTokenSource.Cancel();
        var result = await TaskEx.Run(OnCancelExecute, cancellationToken);
        canGoNextSubject.OnNext(result);

        return result;
    }
}
