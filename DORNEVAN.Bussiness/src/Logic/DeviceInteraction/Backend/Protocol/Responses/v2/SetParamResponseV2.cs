/*
 * Parses the reply to a parameter write. It checks for empty input, a header-only minimum size and
 * a header that carries the configured client and parameter id. A parser object then reads data
 * type, access type and data from the whole input, not just the body.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using GlobalConf.Core;

/// <summary>
/// ResetAlarmButtonResponseV2 wraps this class and keeps only whether the result is valid.
/// </summary>
public sealed class SetParamResponseV2 : IProtocolResponse<GetSetParamResult>
{
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_STORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_PARAM;
    private readonly CLIENT_CODE_TYPE client;
    private readonly PARAM_ID_TYPE paramId;

    /// <summary>
    /// Initializes a new instance of the <see cref="SetParamResponseV2" /> class.
    /// </summary>
    /// <param name="client">parameter client per expected device type</param>
    /// <param name="paramId">parameter id per expected device type</param>
    public SetParamResponseV2(CLIENT_CODE_TYPE client, PARAM_ID_TYPE paramId)
    {
        // The client is chosen per call, unlike the fixed clients of the other v2 parsers.
        this.client = client;
        // The parameter id is checked in the header's id position, where the other parsers place
        // their command id.
        this.paramId = paramId;
    }

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<GetSetParamResult> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        if (data.IsEmpty)
        {
            return ProtocolResult<GetSetParamResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(0))
        {
            return ProtocolResult<GetSetParamResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(0));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(this.client, Command, Group, this.paramId))
        {
            return ProtocolResult<GetSetParamResult>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(this.client, Command, Group, this.paramId));
        }

        // Parse
        var parser = new GetSetParamResponseParserV2(input);
        // A secured or missing parameter is not an error. It returns a valid result with a default
        // GetSetParamResult, so callers must check its contents as well as validity.
        if (parser.IsParamSecuredOrNotExist)
        {
            return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v2, new GetSetParamResult());
        }

        // The parameter id comes from this instance, not from the reply; the header check above
        // has already confirmed that they match.
        return ProtocolResult<GetSetParamResult>.ValidResult(
            ProtocolVersion.v2,
            new GetSetParamResult(this.paramId, parser.DataType, parser.AccessType, parser.Data));
    }
}
