/*
 * Operation a setting representation is currently running, if any.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

public enum RepresentationDynamicState
{
    NoAction,
    Loading,
    Saving,
}
