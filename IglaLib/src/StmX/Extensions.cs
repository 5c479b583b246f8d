/*
 * Bit helpers for 16-bit values that read or write a field given by its start bit and width.
 */
namespace IglaLib.StmX
{
	internal static class Extensions
	{
		public static ushort GetBitsFromShort(this ushort input, int firstBit, int bitsCount)
		{
			// Example: 0x4801 with firstBit 11 and bitsCount 2 shifts to 9, then masks with 3,
			// giving 1.
			return (ushort)(((1 << bitsCount) - 1) & (input >> firstBit));
		}

		public static void SetBitsForShort(ref ushort input, ushort value, int firstBit, int bitsCount)
		{
			// Clears the field before OR-ing in the value, and bits of value wider than the field
			// are dropped. For example, input 0xFFFF, value 2, firstBit 13 and width 3 give
			// 0x5FFF.
			int mask = ((1 << bitsCount) - 1) << firstBit;
			input = (ushort)(input & ~mask);
			input = (ushort)(input | (ushort)((value << firstBit) & mask));
		}

		public static void SetShortByMask(ref ushort input, ushort value, int firstBit, ushort mask)
		{
			// Only ORs, so bits already set in the field stay set. The mask is applied as given,
			// so it must already be aligned.
			input = (ushort)(input | (ushort)((value << firstBit) & mask));
		}
	}
}
