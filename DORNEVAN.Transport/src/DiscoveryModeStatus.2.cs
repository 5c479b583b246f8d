namespace DORNEVAN.Transport;

/// <summary>
/// Represents the status of current BLE scanning procedures
/// </summary>
public enum DiscoveryModeStatus
{
    /// <summary>
    /// Not currently scanning for BLE devices
    /// </summary>
    None,
    /// <summary>
    /// Indicates that the BLE scanning procedure has been started
    /// </summary>
    Start,
    /// <summary>
    /// Indicates that the BLE scanning procedure has been stopped
    /// </summary>
    Stop
}
