/*
 * Shorthand constructors for the observable property types, each forwarding its arguments straight
 * to a constructor. Every overload that takes a mode defaults it to DistinctUntilChanged combined
 * with RaiseLatestValueOnSubscribe, initialValue to default(T) and equalityComparer to null. The
 * NotifyOnMain variants differ from their counterparts only in supplying
 * TaskEx.MainThreadScheduler as the scheduler that raises events. Overloads with a source
 * observable build the property around that stream; the others build a property that starts at
 * initialValue.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui;

public static class PropertyFactory
{
    /// <summary>
    /// Target-typed new resolves to the ObservableTwoWayProperty&lt;T&gt; constructor taking
    /// scheduler, initial value, mode and comparer in that order, so the argument order here must
    /// match it.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayProperty<T>(IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (raiseEventScheduler, initialValue, mode, equalityComparer);
    
    /// <summary>
    /// Called with no arguments, initialValue is default(T): null for a reference type such as
    /// string, 0 for int.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayPropertyNotifyOnMain<T>(T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateTwoWayProperty<T>(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    /// <summary>
    /// The source-taking constructor gets source first; every other argument is passed through
    /// unchanged.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayProperty<T>(IObservable<T> source, IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (source, raiseEventScheduler, initialValue, mode, equalityComparer);
    
    public static ObservableTwoWayProperty<T> CreateTwoWayPropertyNotifyOnMain<T>(IObservable<T> source, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateTwoWayProperty<T>(source, TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    
    /// <summary>
    /// Has the same shapes as the two-way factories above but constructs
    /// LightweightObservableTwoWayProperty&lt;T&gt;.
    /// </summary>
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayProperty<T>(IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (raiseEventScheduler, initialValue, mode, equalityComparer);
    
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayPropertyNotifyOnMain<T>(T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateLightweightTwoWayProperty<T>(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayProperty<T>(IObservable<T> source, IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (source, raiseEventScheduler, initialValue, mode, equalityComparer);
    
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayPropertyNotifyOnMain<T>(IObservable<T> source, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateLightweightTwoWayProperty<T>(source, TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    
    /// <summary>
    /// Forwards to the scheduler overload below, so both one-way lightweight paths reach the same
    /// constructor with identical defaults.
    /// </summary>
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayPropertyNotifyOnMain<T>(T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateLightweightOneWayProperty<T>(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayProperty<T>(IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (raiseEventScheduler, initialValue, mode, equalityComparer);
    
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayPropertyNotifyOnMain<T>(IObservable<T> source, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => CreateLightweightOneWayProperty<T>(source, TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    
    /// <summary>
    /// The source is passed to the constructor as is; the scheduler and mode given here govern how
    /// its values are raised.
    /// </summary>
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayProperty<T>(IObservable<T> source, IScheduler raiseEventScheduler, T initialValue = default, PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe, IEqualityComparer<T>? equalityComparer = null)
        => new (source, raiseEventScheduler, initialValue, mode, equalityComparer);
    
    
    /// <summary>
    /// Proxy properties take only a source and a scheduler; there is no initial value, mode or
    /// comparer to choose.
    /// </summary>
    public static ProxyObservableOneWayProperty<T> CreateProxyOneWayPropertyNotifyOnMain<T>(IObservable<T> source) 
        => CreateProxyOneWayPropertyProperty<T>(source, TaskEx.MainThreadScheduler);
    
    /// <summary>
    /// The third constructor argument is always passed as null by this factory.
    /// </summary>
    public static ProxyObservableOneWayProperty<T> CreateProxyOneWayPropertyProperty<T>(IObservable<T> source, IScheduler raiseEventScheduler) 
        => new (source, raiseEventScheduler, null);
}
