/*
 * A struct value paired with its display text, both exposed as observable one-way properties.
 */
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public interface ITextAndValueObject<TValue>
    where TValue : struct
{
    IObservableOneWayProperty<TValue> Value { get; }

    IObservableOneWayProperty<string> Text { get; }
}
