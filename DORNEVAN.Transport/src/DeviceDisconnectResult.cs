namespace DORNEVAN.Transport;

/// <summary>
/// Outcome of a disconnect attempt; AlreadyDisconnected is distinct from Failed.
/// </summary>
public enum DeviceDisconnectResult
{
    /// <summary>
    /// ホストがデバイスの切断を試み、デバイスとの接続が切断された。
    /// </summary>
    Disconnected,

    /// <summary>
    /// ホストがデバイスの切断を試み、デバイスとの接続の切断処理が失敗した。
    /// </summary>
    Failed,

    /// <summary>
    /// ホストがデバイスの切断を試み、デバイスとの接続は既に切断されていた。
    /// </summary>
    AlreadyDisconnected,
}
