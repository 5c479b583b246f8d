/*
 * Checks the reply to a parameter write on the agent client by handing it to SetParamResponseV2.
 * It then drops the parsed parameter contents and keeps only success or failure.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_176.i_112;

public sealed class ResetAlarmButtonResponseV2 : IProtocolResponse<EmptyResult>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_AGENT;
    private const PARAM_ID_TYPE ParamId = PARAM_ID_TYPE.PARAM_KASS_COMPLETE_FLAGS;

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<EmptyResult> FromByteArray(
        byte[] input)
    {
        // A new inner parser is built on every call; it holds only the client and the parameter
        // id.
        var parser = new SetParamResponseV2(Client, ParamId);
        var parsed = parser.FromByteArray(input);
        if (parsed.IsInvalidResult())
        {
            // Version, status code and message are copied unchanged, so the failure reads exactly
            // as the inner parser reported it.
            return ProtocolResult<EmptyResult>.InvalidResult(parsed.ProtocolVersion, parsed.StatusCode, parsed.Message);
        }

        // Any valid inner result, including one for a secured or missing parameter, counts as
        // success.
        return ProtocolResult<EmptyResult>.ValidResult(parsed.ProtocolVersion, default);
    }
}
