/*
 * Base view model that ties subscriptions to three lifetimes: the whole object, the span until the
 * next appear or disappear call, and one view appearance. ViewAppeared and ViewDisappeared push
 * into subjects whose constructor-made subscriptions call the virtual hooks, and OnViewAppeared
 * receives a collection that ViewDisappeared clears. Dispose runs OnDispose once, completing and
 * disposing the subjects and then each disposable group.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using DORNEVAN.Common;
using DORNEVAN.Reactive.Disposables;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui;

public class ObservableViewModel : ObservableObject<ObservableViewModel>, IDisposable
{
    private readonly ReverseCompositeDisposable longLifeDisposables;
    private readonly ReverseCompositeDisposable shortLifeDisposables;
    private readonly CompositeDisposable viewAppearDisposables;
    private readonly Subject<ObservableViewModel> onViewAppearedSubject;
    private readonly Subject<ObservableViewModel> onViewDisappearedSubject;
    
    public IObservable<ObservableViewModel> WhenViewAppeared => onViewAppearedSubject;
    public IObservable<ObservableViewModel> WhenViewDisappeared => onViewDisappearedSubject;
    
    private bool isDisposed = false;
    
    protected ObservableViewModel()
    {
        longLifeDisposables = new ReverseCompositeDisposable();
        shortLifeDisposables = new ReverseCompositeDisposable();
        viewAppearDisposables = new CompositeDisposable();
        
        onViewAppearedSubject = new Subject<ObservableViewModel>();
        onViewDisappearedSubject = new Subject<ObservableViewModel>();
        
        // Both hook subscriptions live in longLifeDisposables, so they survive every
        // appear/disappear cycle. v is always this, because only this instance is pushed into the
        // private subjects.
        onViewAppearedSubject.Subscribe(v =>v.OnViewAppeared(v.viewAppearDisposables))
            .DisposeWith(longLifeDisposables);
        
        onViewDisappearedSubject.Subscribe(v => v.OnViewDisappeared())
            .DisposeWith(longLifeDisposables);
    }

    public void Dispose()
    {
        // isDisposed is set only after OnDispose returns, so an exception thrown from OnDispose
        // leaves Dispose able to run again.
        if (isDisposed) return;
        OnDispose();
        isDisposed = true;
        GC.SuppressFinalize(this);
    }
    
    public void ViewAppeared()
    {
        // Short-life registrations are disposed before the appear event fires, so the hooks start
        // with none left over from an earlier cycle.
        shortLifeDisposables.Clear();
        onViewAppearedSubject.OnNext(this);
    }
    
    public void ViewDisappeared()
    {
        shortLifeDisposables.Clear();
        // These disposals run before the disappear event, so OnViewDisappeared sees the
        // subscriptions added in OnViewAppeared already disposed.
        viewAppearDisposables.Clear();
        onViewDisappearedSubject.OnNext(this);
    }

    public void RegisterShortLifeSubscription(IDisposable disposable)
    {
        if (disposable is null) throw new ArgumentNullException(nameof(disposable));
        disposable.DisposeWith(shortLifeDisposables);
    }
    public void RegisterSubscription(IDisposable disposable)
    {
        if (disposable is null) throw new ArgumentNullException(nameof(disposable));
        disposable.DisposeWith(longLifeDisposables);
    }
    
    /// <summary>
    /// Overrides must call the base method, or the subjects are never completed and the registered
    /// disposables are never released. Completion comes before disposal so that subscribers receive
    /// OnCompleted.
    /// </summary>
    protected virtual void OnDispose()
    {
        onViewAppearedSubject.OnCompleted();
        onViewDisappearedSubject.OnCompleted();
        
        onViewAppearedSubject.Dispose();
        onViewDisappearedSubject.Dispose();
        
        viewAppearDisposables.Dispose();
        
        shortLifeDisposables.Dispose();
        longLifeDisposables.Dispose();
    }

    protected virtual void OnViewAppeared(ICollection<IDisposable> disposables)
    {
    }
    
    protected virtual void OnViewDisappeared()
    {
    }
}
