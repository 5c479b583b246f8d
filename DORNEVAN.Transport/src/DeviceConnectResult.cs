namespace DORNEVAN.Transport;

/// <summary>
/// Outcome of a connect attempt; only Connected and AlreadyConnected count as valid results.
/// </summary>
public enum DeviceConnectResult
{
    /// <summary>
    /// ホストがデバイスの接続を試み、デバイスとの接続が正常に確立した。
    /// </summary>
    Connected,

    /// <summary>
    /// ホストがデバイスの接続を試み、デバイスとの接続が失敗した。
    /// </summary>
    Failed,

    /// <summary>
    /// ホストがデバイスの接続を試み、ユーザーにより接続処理がキャンセルされた。
    /// </summary>
    UserCancelled,

    /// <summary>
    /// ホストがデバイスの接続を試み、デバイスとの接続が既に確立していた。
    /// </summary>
    AlreadyConnected,
}
