/*
 * Result of the last save of a setting representation.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

public enum RepresentationSaveState
{
    Default,
    Success,
    Failed,
}
