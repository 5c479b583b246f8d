/*
 * Possible states or outcomes reported for ignore button learning.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;

public enum IgnoreButtonLearningResult
{
    NotSupported,
    Working,
    Failure,
    Timeout,
    Cancelled,
}
