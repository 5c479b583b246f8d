using System;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// Work that reports its failures here instead of throwing them at its caller.
    /// </summary>
    public interface IHasExceptions
    {
        IObservable<Exception> ObserveExceptions { get; }
    }
}
