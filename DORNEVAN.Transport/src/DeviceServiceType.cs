namespace DORNEVAN.Transport;

/// <summary>
/// Defines the device service type to be used by tools
/// </summary>
public enum DeviceServiceType
{
    /// <summary>
    /// Run-check speed service to be used
    /// </summary>
    RunCheckSpeed = 0,
    /// <summary>
    /// Bootloader service to be used
    /// </summary>
    Bootloader = 1,
    /// <summary>
    /// DFU service to be used
    /// </summary>
    DFU = 2,
}
