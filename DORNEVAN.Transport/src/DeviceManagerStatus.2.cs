namespace DORNEVAN.Transport;

/// <summary>
/// Defines the current state of the device manager initializtion
/// </summary>
public enum DeviceManagerStatus
{
    /// <summary>
    /// Indicates that the device manager is starting operation procedures
    /// </summary>
    Starting,
    /// <summary>
    /// Indicates that the device manager was unable to initialize
    /// </summary>
    UnableToInitialize,
    /// <summary>
    /// Indicates that the device manager has started the operation of process and is ready
    /// </summary>
    ConnectionEstablished,
    /// <summary>
    /// Indicates that the device manager has lost its connection
    /// </summary>
    ConnectionLost,
    /// <summary>
    /// Indicates that the device manager has been raised the detachment of the task operation
    /// </summary>
    Detached
}
