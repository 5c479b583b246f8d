namespace DORNEVAN.Transport;

/// <summary>
/// Reason a connection was lost or absent; NotConnected is the default value, zero.
/// </summary>
public enum DeviceDisconnectReason
{
    /// <summary>
    /// ホストはデバイスに接続していない状態。
    /// </summary>
    NotConnected,

    /// <summary>
    /// ホストによるデバイス接続処理中にタイムアウトが発生した。
    /// </summary>
    ConnectionTimeout,

    /// <summary>
    /// 不特定な状態。
    /// </summary>
    UnspecifiedReason,

    /// <summary>
    /// デバイスが不正な状態に遷移した。
    /// </summary>
    DeviceWrongState,

    /// <summary>
    /// ホストによって切断が行われた。
    /// </summary>
    DisconnectedByHost,
}
