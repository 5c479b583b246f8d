using System.Runtime.InteropServices;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

/// <summary>
/// Frames the commands send as they are.
/// </summary>
internal static class CanFramePredefined
{
    /// <summary>
    /// The test frame of speed discovery: a data frame with no data bytes on the broadcast id.
    /// </summary>
    public static StmCanFrame EmptyMessage() => new()
    {
        Id = CanMessageId.BroadcastId,
        IdentityType = (uint)CanIdType.StandardId,
        FrameType = (uint)CanFrameType.DataFrame,
        Length = 0,
    };

    /// <summary>
    /// The frame's 28 wire bytes (the struct is laid out as the wire, little-endian).
    /// </summary>
    public static ReadOnlySpan<byte> FrameAsBytes(in StmCanFrame frame) =>
        MemoryMarshal.AsBytes(new ReadOnlySpan<StmCanFrame>(in frame));
}
