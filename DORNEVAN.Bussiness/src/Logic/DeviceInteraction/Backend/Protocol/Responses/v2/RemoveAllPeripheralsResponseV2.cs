/*
 * Base parser for replies to "remove all" NRF commands that carry a header and no body. Each
 * derived class picks the header id through the constructor. Validation runs in the same order as
 * the other v2 parsers: empty, then size, then header. Success returns a default EmptyResult.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

/// <summary>
/// Not abstract, but the constructor is protected, so instances only come from derived classes.
/// </summary>
public class RemoveAllPeripheralsResponseV2 : IProtocolResponse<EmptyResult>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_NRF;
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_NRF_ID;
    /// <summary>
    /// The only thing that varies between derived classes is this header id.
    /// </summary>
    private readonly CMD_NRF_ID id;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoveAllPeripheralsResponseV2" /> class.
    /// </summary>
    /// <param name="id">parameter id per expected device type</param>
    protected RemoveAllPeripheralsResponseV2(CMD_NRF_ID id)
    {
        this.id = id;
    }

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<EmptyResult> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        if (data.IsEmpty)
        {
            return ProtocolResult<EmptyResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(0))
        {
            // A length of 0 here means the reply must be header-only.
            return ProtocolResult<EmptyResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(0));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(Client, Command, Group, this.id))
        {
            return ProtocolResult<EmptyResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, this.id));
        }

        // There is no payload, so success carries only the default EmptyResult.
        return ProtocolResult<EmptyResult>.ValidResult(ProtocolVersion.v2, default);
    }
}
