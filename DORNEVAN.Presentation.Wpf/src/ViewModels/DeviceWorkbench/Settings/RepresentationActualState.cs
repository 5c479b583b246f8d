/*
 * Load outcome of a setting representation, starting from not yet loaded.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

public enum RepresentationActualState
{
    NotYetLoaded,
    NotAvailableWarning,
    FailedToLoad,
    Success
}
