/*
 * Validates a parameter-query reply for one client and parameter id and extracts the parameter's
 * description and data. FromByteArray checks, in order, for empty input, for message length, and
 * for the expected header. That header is built from the client, the fixed
 * CMD_MID_MANUAL_ASK_PARAM command, the CONFIGURATION group and the parameter id. The first
 * failure is returned as an invalid v2 result, and only after all checks pass is the input handed
 * to GetSetParamResponseParserV2. Wrappers such as GetVersionResponseV2 create one per call and
 * read the typed value from ParamData.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetParamResponseV2 : IProtocolResponse<GetSetParamResult>
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_ASK_PARAM;   //IglaX command
        private const CMD_GROUP_ID Group = CMD_GROUP_ID.CONFIGURATION;   //IglaX group

        private readonly CLIENT_CODE_TYPE client;
        private readonly PARAM_ID_TYPE paramId;
        public GetParamResponseV2(CLIENT_CODE_TYPE client, PARAM_ID_TYPE paramId)
        {
            this.client = client;
            this.paramId = paramId;
        }

        public ProtocolResult<GetSetParamResult> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX()) return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX());
            if (!span.CheckValidIglaXHeader(client, Command, Group, paramId)) return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(client, Command, Group, paramId));

            var parser = new GetSetParamResponseParserV2(input);
            // A secured or missing parameter is still a valid result, carrying a default
            // GetSetParamResult, so callers must test ParamSecuredOrNotExist themselves.
            if (parser.IsParamSecuredOrNotExist) return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v2, new GetSetParamResult());
            return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v2, new GetSetParamResult(paramId: paramId, dataType: parser.DataType, accessType: parser.AccessType, paramData: parser.Data));
        }
    }
}
