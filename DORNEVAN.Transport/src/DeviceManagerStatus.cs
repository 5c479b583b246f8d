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
    Detached,
    /// <summary>
    /// Nothing to set up (a USB virtual COM manager): scanning can start at any time.
    /// </summary>
    Idle,
    None,
    Waiting,
    // Names the transports (DORNEVAN.Transport.RF.Bluegiga) and the app (DORNEVAN.Presentation.Wpf) use for the same states.
    Found = Starting,
    Ready = ConnectionEstablished,
    OK = Ready,
    NotPresent = UnableToInitialize,
    NotFound = NotPresent,
    NoDevices = NotPresent,
    BT_DONGLE_NOT_FIND = NotPresent,
    Lost = ConnectionLost,
    BT_CONN_LOST_CONN = Lost,
    BT_CONN_LOST_DONGLE_BREAK = Lost,
}
