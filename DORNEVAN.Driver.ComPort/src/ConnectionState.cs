namespace DORNEVAN.Driver.ComPort
{
    /// <summary>
    /// State of a port link, as BaseAsyncCommunication publishes it (None, Connected, ConnectError,
    /// Disconnected) and as the CAN programmer's commands test it.
    /// </summary>
    public enum ConnectionState
    {
        None,
        Connected,
        ConnectError,
        Disconnected,
        LostConnection,
        InvalidState,
        NotFound,
        // Other names the callers use for the same states.
        Open = Connected,
        ConnectionFailed = LostConnection,
        InvalidComPort = InvalidState,
        NotConnected = NotFound,
    }
}
