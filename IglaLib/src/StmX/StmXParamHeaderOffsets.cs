/*
 * Start bits and widths of the 16-bit parameter header, the same layout as SettingsHeader: id in
 * bits 0 to 10, secure flag in bits 11 to 12, state in bits 13 to 15.
 */
namespace IglaLib.StmX
{
	internal static class StmXParamHeaderOffsets
	{
		public static readonly int IdStartBit = 0;
		public static readonly int IdBitCount = 11;

		public static readonly int SecureFlagStartBit = 11;
		public static readonly int SecureFlagBitCount = 2;

		public static readonly int StateStartBit = 13;
		public static readonly int StateBitCount = 3;
	}
}
