namespace Bluegiga.BLE.Responses.System;

/// <summary>Indicates completion of the AES (128-bit) block decryption.</summary>
public class AesDecryptEventArgs : global::System.EventArgs {

    /// <summary>
    /// 128-bit block of AES decrypted data.
    /// </summary>
    public readonly byte[] data;

    /// <summary>
    /// Keeps the given array itself; its length is not checked.
    /// </summary>
    public AesDecryptEventArgs(byte[] data) {
        this.data = data;
    }
}
