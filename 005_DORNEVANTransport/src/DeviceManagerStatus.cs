namespace DORNEVAN.Transport;

public enum DeviceManagerStatus
{
    /// <summary>
    /// Starting is zero, so a default-initialised status reads as Starting.
    /// </summary>
    Starting,
    UnableToInitialize,
    ConnectionEstablished,
    ConnectionLost,
    Detached
}
