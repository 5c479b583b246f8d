/*
 * Declares the settable, error-reporting property interfaces and the PropertyMode flags. Those
 * flags control distinct filtering, replay on subscribe, and whether validation runs when a
 * validator is registered.
 */
using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using DORNEVAN.Reactive.Ui.Internal;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    public interface IObservableTwoWayProperty : IObservableOneWayProperty, IHasErrors
    {
        new object Value { get; set; }
    }

    public interface IObservableTwoWayProperty<T> : IObservableTwoWayProperty, IObservableOneWayProperty<T>, INotifyDataErrorInfo
    {
        new T Value { get; set; }
    }

    /// <summary>
    /// Each member is a distinct bit, so modes combine with | and are tested with &amp;.
    /// </summary>
    [Flags]
    public enum PropertyMode : int
    {
        None = 0,
        DistinctUntilChanged = 1,
        RaiseLatestValueOnSubscribe = 1 << 1,
        IgnoreInitialValidationError = 1 << 2,
        IgnoreException = 1 << 3,
        /// <summary>
        /// Neither distinct nor replaying: every value set reaches every observer.
        /// </summary>
        Multicast = 1 << 4,
    }

    /// <summary>Predefined default pattern. DistinctUntilChanged | RaiseLatestValueOnSubscribe.</summary>
    public static class PropertyModePermutations
    {
        /// <summary>
        /// Matches the mode that ObservableTwoWayProperty's constructors use by default.
        /// </summary>
        public const PropertyMode Default = PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe;
    }
}
