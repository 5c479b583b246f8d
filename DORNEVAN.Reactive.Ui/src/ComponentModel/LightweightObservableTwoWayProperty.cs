using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    ///     Two-way bindable property without validation: it never has errors. The source, if any,
    ///     and the setter both change the value.
    /// </summary>
    /// <typeparam name="T">Property type.</typeparam>
    public sealed class LightweightObservableTwoWayProperty<T> : LightweightObservableOneWayProperty<T>, IObservableTwoWayProperty<T>
    {
        public LightweightObservableTwoWayProperty(IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyModePermutations.Default, IEqualityComparer<T>? equalityComparer = null)
            : base(scheduler, initialValue, mode, equalityComparer)
        {
        }

        public LightweightObservableTwoWayProperty(IObservable<T> source, IScheduler scheduler, T initialValue = default, PropertyMode mode = PropertyModePermutations.Default, IEqualityComparer<T>? equalityComparer = null)
            : base(source, scheduler, initialValue, mode, equalityComparer)
        {
        }

        event EventHandler<DataErrorsChangedEventArgs>? INotifyDataErrorInfo.ErrorsChanged
        {
            // No errors ever change, so handlers are dropped instead of stored.
            add { }
            remove { }
        }

        public new T Value
        {
            get => base.Value;
            // Setter and source share one path, so whichever writes last decides Value.
            set => SetValueIfChanged(value);
        }

        object IObservableTwoWayProperty.Value
        {
            get => Value;
            // A value that is not a T throws on the cast; null also throws when T is a value type.
            set => Value = (T)value;
        }

        public bool HasErrors => false;

        public IEnumerable GetErrors(string? propertyName) => Array.Empty<object>();
    }
}
