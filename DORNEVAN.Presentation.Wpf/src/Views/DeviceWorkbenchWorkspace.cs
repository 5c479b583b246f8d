namespace DORNEVAN.Presentation.Wpf.Views;

/// <summary>
/// The workbench page to open; Default keeps the page the workbench chooses.
/// </summary>
public enum DeviceWorkbenchWorkspace
{
    Default,
    Flash,
    Calculate,
    Settings,
    AdvancedOptions,
}
