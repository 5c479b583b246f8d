/*
 * Reads the device's mark parameter from the NRF client as text, using GetParamResponseV2 for the
 * framing and header checks. FromByteArray passes the input through, then turns the general
 * parameter result into a string result. It fails with ErrorInvalidData when the parameter is
 * secured, absent or empty.
 */
using Author.GlobalConf;
using System.Linq;
using System.Text;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetManufactoryInfoResponseV2 : IProtocolResponse<string>
    {
        private const PARAM_ID_TYPE ParamId = PARAM_ID_TYPE.MARK;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.NRF;

        public ProtocolResult<string> FromByteArray(byte[] input)
        {
            var getParamResult = new GetParamResponseV2(Client, ParamId).FromByteArray(input);
            // Invalid results are re-wrapped with the same version, status and message, so the
            // cast below is reached only for a valid result.
            if (getParamResult.IsInvalidResult()) return ProtocolResult<string>.InvalidResult(getParamResult.ProtocolVersion, getParamResult.StatusCode, getParamResult.Message);

            var paramResult = (GetSetParamResult)getParamResult;
            if (paramResult.ParamSecuredOrNotExist) return ProtocolResult<string>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForParamSecuredOrNotExists(Client, ParamId));

            if (!paramResult.ParamData.Any()) return ProtocolResult<string>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForEmptyData(Client, ParamId));

            // ASCII decoding maps each byte to one character, so the bytes 0x41 0x42 give "AB".
            var mark = Encoding.ASCII.GetString(paramResult.ParamData);
            return ProtocolResult<string>.ValidResult(getParamResult.ProtocolVersion, mark);
        }
    }
}
