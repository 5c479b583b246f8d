namespace Bluegiga.BLE.Responses.System;

/// <summary>Signals that one of the internal AES keys (key or nonce) has been changed.</summary>
/// <remarks>This event doesn't have any parameter.</remarks>
public class AesSetkeyEventArgs : global::System.EventArgs {
    /// <summary>
    /// Carries no data; the event alone reports the key change.
    /// </summary>
    public AesSetkeyEventArgs() {}
}
