using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy;

/// <summary>
/// What follows the UIMP 1.0 header ([source][destination][command]) in a GetParam reply.
/// </summary>
internal static class AdditionalGenericIglaHeaderSize
{
    /// <summary>The parameter id the reply repeats after the header.</summary>
    public const int Size_CMD_ID = sizeof(short);
}

/// <summary>
/// Checks and slicing of UIMP 1.0 ("Igla") replies for the legacy Get/SetParam commands.
/// </summary>
internal static class IglaHeaderExtensions
{
    private const int IglaHeaderSize = 3;

    public static ReadOnlySpan<byte> SkipIglaHeader(this ReadOnlySpan<byte> reply, int additionalHeaderSize = 0)
        => reply.Length > IglaHeaderSize + additionalHeaderSize ? reply[(IglaHeaderSize + additionalHeaderSize)..] : ReadOnlySpan<byte>.Empty;

    /// <summary>The reply comes from <paramref name="responder"/> (byte 0) and repeats <paramref name="command"/> (byte 2).</summary>
    public static bool CheckValidIglaHeaderGeneric(this ReadOnlySpan<byte> reply, CLIENT_CODE_TYPE responder, COMMAND_CODE_UIMP command)
        => reply.Length >= IglaHeaderSize && new SourcePart(reply[0]).Source == (byte)responder && reply[2] == (byte)command;

    /// <summary>At least <paramref name="dataLength"/> bytes follow the header and the repeated parameter id.</summary>
    public static bool CheckForDataLengthIgla(this ReadOnlySpan<byte> reply, int dataLength)
        => reply.Length >= IglaHeaderSize + AdditionalGenericIglaHeaderSize.Size_CMD_ID + dataLength;

    public static string MakeErrorDescriptionForEmptyMessage(this ReadOnlySpan<byte> reply)
        => "Empty reply from device";

    public static string MakeErrorDescriptionForIglaHeader(this ReadOnlySpan<byte> reply, SOURCE_CODE source, COMMAND_CODE_UIMP command)
        => $"Invalid reply header [{Convert.ToHexString(reply[..Math.Min(reply.Length, IglaHeaderSize)])}] to [{command}] sent from [{source}]";

    public static string MakeErrorForDataLengthIgla(this ReadOnlySpan<byte> reply, int dataLength)
        => $"Insufficient length [{reply.Length}] of reply; awaiting [{IglaHeaderSize + AdditionalGenericIglaHeaderSize.Size_CMD_ID + dataLength}]";

    /// <summary>The bytes of the value to write, as they follow a SetParam header.</summary>
    public static byte[] GetDataForCommand<T>(this SettingWriteRequest<T> request) => Payload.Bytes(request.Data);
}
