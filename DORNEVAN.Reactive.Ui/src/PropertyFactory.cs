/*
 * Offers factory shortcuts for four reactive property types, each ending in a single constructor
 * call: the full two-way property, the lightweight two-way and one-way properties, and the proxy
 * one-way property. Each family has an overload taking an IScheduler for raising events and a
 * NotifyOnMain variant that supplies TaskEx.MainThreadScheduler instead. Overloads with an
 * IObservable source pass that sequence to the constructor, while the others start from
 * initialValue alone. Unless overridden, every two-way and lightweight property uses
 * DistinctUntilChanged combined with RaiseLatestValueOnSubscribe.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using DORNEVAN.Common.Threading;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui;

public static class PropertyFactory
{



    /// <summary>
    /// mode is a flag set in which the default ORs two flags together. Passing
    /// PropertyMode.DistinctUntilChanged on its own therefore drops RaiseLatestValueOnSubscribe
    /// rather than adding to it. A null equalityComparer is handed to the constructor as is.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayProperty<T>(IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new ObservableTwoWayProperty<T>(raiseEventScheduler, initialValue, mode, equalityComparer);
    }


    /// <summary>
    /// This is identical to the scheduler overload except that TaskEx.MainThreadScheduler is used
    /// as the event scheduler, so the caller needs none of its own.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayPropertyNotifyOnMain<T>(T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return CreateTwoWayProperty(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    }

    /// <summary>
    /// Omitting initialValue passes default(T), which is null for reference types and 0 for int,
    /// since T? on an unconstrained T is not Nullable&lt;T&gt;.
    /// </summary>
    public static ObservableTwoWayProperty<T> CreateTwoWayProperty<T>(IObservable<T> source,
        IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new ObservableTwoWayProperty<T>(source, raiseEventScheduler, initialValue, mode, equalityComparer);
    }

    // A lone IObservable argument is the source, not an initial value of the overload without one.
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    public static ObservableTwoWayProperty<T> CreateTwoWayPropertyNotifyOnMain<T>(IObservable<T> source,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return CreateTwoWayProperty(source, TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    }

    /// <summary>
    /// This takes the same parameters as the full two-way factory but builds
    /// LightweightObservableTwoWayProperty, so switching between the two changes only the method
    /// name.
    /// </summary>
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayProperty<T>(
        IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new LightweightObservableTwoWayProperty<T>(raiseEventScheduler, initialValue, mode, equalityComparer);
    }

    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayPropertyNotifyOnMain<T>(
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return CreateLightweightTwoWayProperty(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    }

    /// <summary>
    /// This is the lightweight counterpart of the two-way source overload, and the arguments pass
    /// through in the same order.
    /// </summary>
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayProperty<T>(IObservable<T> source,
        IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new LightweightObservableTwoWayProperty<T>(source, raiseEventScheduler, initialValue, mode,
            equalityComparer);
    }

    // A lone IObservable argument is the source, not an initial value of the overload without one.
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayPropertyNotifyOnMain<T>(
        IObservable<T> source,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return CreateLightweightTwoWayProperty(source, TaskEx.MainThreadScheduler, initialValue, mode,
            equalityComparer);
    }

    /// <summary>
    /// Builds a one-way property from initialValue alone, with no source sequence passed.
    /// </summary>
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayPropertyNotifyOnMain<T>(
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return CreateLightweightOneWayProperty<T>(TaskEx.MainThreadScheduler, initialValue, mode, equalityComparer);
    }

    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayProperty<T>(
        IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new LightweightObservableOneWayProperty<T>(raiseEventScheduler, initialValue, mode, equalityComparer);
    }

    // A lone IObservable argument is the source, not an initial value of the overload without one.
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayPropertyNotifyOnMain<T>(
        this IObservable<T> source,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        // This overload is declared as an extension on IObservable<T>, so
        // source.CreateLightweightOneWayPropertyNotifyOnMain() can be called directly on a
        // sequence.
        return CreateLightweightOneWayProperty(source, TaskEx.MainThreadScheduler, initialValue, mode,
            equalityComparer);
    }

    public static LightweightObservableOneWayProperty<T> CreateLightweightOneWayProperty<T>(IObservable<T> source,
        IScheduler raiseEventScheduler,
        T? initialValue = default,
        PropertyMode mode = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new LightweightObservableOneWayProperty<T>(source, raiseEventScheduler, initialValue, mode,
            equalityComparer);
    }


    /// <summary>
    /// This is also an extension method, but unlike the other families, proxy creation takes no
    /// initial value, mode or comparer.
    /// </summary>
    public static ProxyObservableOneWayProperty<T> CreateProxyOneWayPropertyNotifyOnMain<T>(this IObservable<T> source)
    {
        return CreateProxyOneWayPropertyProperty(source, TaskEx.MainThreadScheduler);
    }


    public static ProxyObservableOneWayProperty<T> CreateProxyOneWayPropertyProperty<T>(IObservable<T> source,
        IScheduler raiseEventScheduler)
    {
        // This factory always passes null as the third constructor argument, so callers cannot
        // supply it through here.
        return new ProxyObservableOneWayProperty<T>(source, raiseEventScheduler, null);
    }
}
