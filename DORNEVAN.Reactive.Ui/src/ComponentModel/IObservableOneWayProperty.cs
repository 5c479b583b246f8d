/*
 * Property contracts: a read-only Value with change notification and disposal, and a typed version
 * that can be observed as a stream.
 */
using System;
using System.ComponentModel;
using System.Reactive.Concurrency;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    public interface IObservableOneWayProperty : INotifyPropertyChanged, IDisposable
    {
        object Value { get; }
    }

    public interface IObservableOneWayProperty<out T> : IObservableOneWayProperty, IObservable<T>
    {
        new T Value { get; }
    }
}
