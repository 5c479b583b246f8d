/*
 * Defines event argument types for the system AES responses: encrypt and decrypt carry the
 * returned data array, and set-key carries nothing.
 */
using System;

namespace Bluegiga.BLE.Responses.System {
	public class AesSetkeyEventArgs : EventArgs {
	}

	public class AesEncryptEventArgs : EventArgs {
		public readonly byte[] data;

		public AesEncryptEventArgs(byte[] data) {
			this.data = data;
		}
	}

	public class AesDecryptEventArgs : EventArgs {
		public readonly byte[] data;

		public AesDecryptEventArgs(byte[] data) {
			this.data = data;
		}
	}
}
