namespace Bluegiga.BLE.Responses.System;

/// <summary>Indicates completion of the AES (128-bit) block encryption.</summary>
public class AesEncryptEventArgs : global::System.EventArgs {

    /// <summary>
    /// 128-bit block of AES encrypted data.
    /// </summary>
    public readonly byte[] data;

    /// <summary>
    /// Keeps the given array itself; its length is not checked.
    /// </summary>
    public AesEncryptEventArgs(byte[] data) {
        this.data = data;
    }
}
