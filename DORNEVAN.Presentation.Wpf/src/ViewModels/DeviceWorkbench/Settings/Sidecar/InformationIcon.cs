/*
 * Icon kinds for setting information: alarm, info or warning.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public enum InformationIcon
{
    Alarm,
    Info,
    Warning,
}
