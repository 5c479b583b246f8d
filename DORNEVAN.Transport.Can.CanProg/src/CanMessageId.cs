/*
 * Fixed message identifiers for response, request and broadcast traffic.
 */
namespace DORNEVAN.Transport.Can.CanProg;

internal static class CanMessageId
{
    public const ushort ResponseId = 2024;
    public const ushort RequestId = 2016;
    public const ushort BroadcastId = 2015;
}
