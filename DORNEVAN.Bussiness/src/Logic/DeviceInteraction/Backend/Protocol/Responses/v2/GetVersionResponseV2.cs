/*
 * Reads a firmware version number for a chosen target. The constructor turns the FW_VERSION_TYPE
 * target into a client code with GetVersionDestinationSelector. FromByteArray asks
 * GetParamResponseV2 to validate the VERSION parameter reply for that client, then builds a
 * FirmwareNumericVersion from ParamData. Inner failures keep their status and message, while a
 * secured, missing or empty parameter becomes ErrorInvalidData.
 */
using System.Linq;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetVersionResponseV2 : IProtocolResponse<FirmwareNumericVersion>
    {
        private const PARAM_ID_TYPE ParamId = PARAM_ID_TYPE.VERSION;

        private readonly CLIENT_CODE_TYPE client;

        public GetVersionResponseV2(FW_VERSION_TYPE target)
        {
            client = GetVersionDestinationSelector.ClientCodeTypeByTarget(target);
        }

        public ProtocolResult<FirmwareNumericVersion> FromByteArray(byte[] input)
        {
            var getParamResult = new GetParamResponseV2(client, ParamId).FromByteArray(input);
            // This check comes first so that the explicit conversion to GetSetParamResult below
            // runs only on a valid result.
            if (getParamResult.IsInvalidResult()) return ProtocolResult<FirmwareNumericVersion>.InvalidResult(getParamResult.ProtocolVersion, getParamResult.StatusCode, getParamResult.Message);

            var paramResult = (GetSetParamResult)getParamResult;
            if (paramResult.ParamSecuredOrNotExist) return ProtocolResult<FirmwareNumericVersion>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForParamSecuredOrNotExists(client, ParamId));

            // The empty-data check means FirmwareNumericVersion.FromData is never given zero
            // bytes.
            if (!paramResult.ParamData.Any()) return ProtocolResult<FirmwareNumericVersion>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForEmptyData(client, ParamId));

            var firmwareNumericVersion = FirmwareNumericVersion.FromData(paramResult.ParamData);
            return ProtocolResult<FirmwareNumericVersion>.ValidResult(getParamResult.ProtocolVersion, firmwareNumericVersion);
        }
    }
}
