/*
 * Groups three CAN identifier constants, each within the 11-bit standard range.
 */
namespace DORNEVAN.Transport.Can.CanProg
{
	internal static class CanMessageId
	{
		
		public const ushort BroadcastId = 0x7DF;
		public const ushort RequestId = 0x7E0;
		public const ushort ResponseId = 0x7E8;

	}
}
