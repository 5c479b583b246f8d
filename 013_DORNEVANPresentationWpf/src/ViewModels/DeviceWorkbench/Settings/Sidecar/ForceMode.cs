namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

/// <summary>
/// Used to override device readonly setting can be read/write or readonly.
/// </summary>
public enum ForceMode
{
    /// <summary>
    /// Unset is 0 and leaves the device's own access mode in force.
    /// </summary>
    Unset,
    WriteMode,
    ReadMode
}
