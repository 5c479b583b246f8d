using DORNEVAN.Common.Threading;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui;

/// <summary>
/// Value-first forms of the PropertyFactory methods, as in value.CreateLightweightTwoWayPropertyNotifyOnMain().
/// </summary>
public static class PropertyFactoryExtensions
{
    public static LightweightObservableTwoWayProperty<T> CreateLightweightTwoWayPropertyNotifyOnMain<T>(this T initialValue)
        => PropertyFactory.CreateLightweightTwoWayProperty(TaskEx.MainThreadScheduler, initialValue);
}
