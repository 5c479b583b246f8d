namespace DORNEVAN.Transport;

/// <summary>
/// Data service for encapsulating the BLE advertising data from beacon devices
/// </summary>
public interface IAdvertisingDataService
{
    /// <summary>
    /// Gets the local name of the peer device
    /// </summary>
    string LocalName { get; }
    /// <summary>
    /// Gets whether if this device is currently running into DFU mode
    /// </summary>
    bool IsDFU { get; }
}
