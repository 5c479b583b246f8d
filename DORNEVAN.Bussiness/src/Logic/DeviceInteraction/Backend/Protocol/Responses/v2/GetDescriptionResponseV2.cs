/*
 * Reads the device description parameter from a protocol v2 reply as ASCII text.
 * GetParamResponseV2 parses the frame itself for the main client and
 * PARAM_ID_SETTINGS_DESCRIPTION. This class only converts that outcome, passing invalid results
 * through and rejecting secured, missing or empty parameters.
 */
using System;
using System.Linq;
using System.Text;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetDescriptionResponseV2 : IProtocolResponse<String>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE Client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.PARAM_ID_TYPE ParamId = Author.GlobalConf.PARAM_ID_TYPE.PARAM_ID_SETTINGS_DESCRIPTION;

        public ProtocolResult<string> FromByteArray(byte[] input)
        {
            var protocolResult = new GetParamResponseV2(Client, ParamId).FromByteArray(input);

            // The inner result's version, status code and message are copied unchanged into a
            // String-typed result.
            if (protocolResult.IsInvalidResult())
            {
                return ProtocolResult<string>.InvalidResult(
                    protocolResult.ProtocolVersion, 
                    protocolResult.StatusCode,
                    protocolResult.Message);
            }

            // The cast relies on a valid result from GetParamResponseV2 being a GetSetParamResult.
            var getSetParamProtocolResult = (GetSetParamResult)protocolResult;

            if (getSetParamProtocolResult.ParamSecuredOrNotExist)
            {
                return ProtocolResult<String>.InvalidResult(
                    protocolResult.ProtocolVersion,
                    ProtocolStatusCode.ErrorInvalidData,
                    GetSetParamResultExtensions.ErrorStringForParamSecuredOrNotExists(Client, ParamId));
            }

            if (!getSetParamProtocolResult.ParamData.Any())
            {
                return ProtocolResult<String>.InvalidResult(
                    protocolResult.ProtocolVersion,
                    ProtocolStatusCode.ErrorInvalidData,
                    GetSetParamResultExtensions.ErrorStringForEmptyData(Client, ParamId));
            }

            // ASCII decoding maps each byte to one character, and the .NET ASCII decoder turns
            // bytes above 0x7F into '?'.
            var description = Encoding.ASCII.GetString(getSetParamProtocolResult.ParamData);

            return ProtocolResult<String>.ValidResult(protocolResult.ProtocolVersion, description);
        }
    }
}
