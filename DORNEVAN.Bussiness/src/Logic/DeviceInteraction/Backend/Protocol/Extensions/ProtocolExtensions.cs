using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Extensions;

internal static class ProtocolExtensions
{
    /// <summary>
    /// Frames the command struct for the device's link (see <see cref="PrepareCommand.FromStruct{TStruct}"/>).
    /// </summary>
    public static DeviceData FromStruct<TStruct>(this TStruct command, IglaDevice device) where TStruct : struct
        => PrepareCommand.FromStruct(device, in command);

    /// <summary>
    /// The bytes after the 6-byte UIMP 2.0 header; empty when the reply has nothing after it.
    /// </summary>
    public static ReadOnlySpan<byte> SkipIglaXHeader(this ReadOnlySpan<byte> reply)
    {
        var headerSize = Headers.UIMP20Header<PARAM_ID>.Size;
        return reply.Length > headerSize ? reply[headerSize..] : ReadOnlySpan<byte>.Empty;
    }
}
