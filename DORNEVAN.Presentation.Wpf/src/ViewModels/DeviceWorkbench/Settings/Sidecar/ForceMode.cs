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
    ReadMode,
    // Other names the settings code uses: the device's own access (Unset), and the read-only
    // override the HID mode gets up to NRF 7.4 (ReadMode).
    DoNothing = Unset,
    None = Unset,
    Enabled = ReadMode,
}
