using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

/// <summary>
/// View model of a modal step: CanGoNext reports the step's result.
/// </summary>
public interface IModalView<out T>
{
    IObservable<T> CanGoNext { get; }
}
