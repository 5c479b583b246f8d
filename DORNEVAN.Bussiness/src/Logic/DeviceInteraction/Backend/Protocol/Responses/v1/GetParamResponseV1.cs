/*
 * Parses a config-get reply for the client given at construction. After the empty-input and header
 * checks, GetSetParamResponseParserV1 reads the parameter fields from the raw input. A secured or
 * missing parameter still gives a valid result, only with an empty GetSetParamResult, so callers
 * must look at the result, not just the status.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class GetParamResponseV1 : IProtocolResponse<GetSetParamResult>
    {
        private readonly CLIENT_CODE_TYPE client;

        public GetParamResponseV1(CLIENT_CODE_TYPE client)
        {
            this.client = client;
        }

        public ProtocolResult<GetSetParamResult> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<GetSetParamResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // There is no explicit length check before this; the parser below works directly on
            // the input array.
            if (!span.CheckValidIglaHeader(
                this.client,
                COMMAND_CODE_TYPE.CMD_CODE_CONFIGGET,
                true))
            {
                return
                    ProtocolResult<GetSetParamResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            this.client,
                            COMMAND_CODE_TYPE.CMD_CODE_CONFIGGET,
                            false));
            }


            var parser = new GetSetParamResponseParserV1(input);
            // A secured or absent parameter is not treated as an error: it returns success with a
            // default-constructed result.
            if (parser.IsParamSecuredOrNotExist)
            {
                return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v1, new GetSetParamResult());
            }
                    
            // The id, data type, access type and data are passed straight from the parser into the
            // result.
            return
                ProtocolResult<GetSetParamResult>.ValidResult(
                    ProtocolVersion.v1,
                    new GetSetParamResult(parser.ParamId, parser.DataType, parser.AccessType, parser.Data));
        }
    }
}
