/*
 * Reads the firmware revision of a chosen target as a date. The constructor maps the
 * FW_VERSION_TYPE target to a client code once. FromByteArray runs GetParamResponseV2 for that
 * client and the REVISION parameter, rejecting invalid, secured, missing or empty results. It then
 * decodes ParamData with STMFirmwareDateVersion.FromHexData.
 */
using System;
using System.Linq;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public class GetRevisionResponseV2 : IProtocolResponse<DateTime>
    {
        private const PARAM_ID_TYPE ParamId = PARAM_ID_TYPE.REVISION;

        private readonly CLIENT_CODE_TYPE client;

        public GetRevisionResponseV2(FW_VERSION_TYPE target)
        {
            // The client stays fixed for the life of the instance, so a different target needs a
            // new instance.
            this.client = GetVersionDestinationSelector.ClientCodeTypeByTarget(target);
        }

        public ProtocolResult<DateTime> FromByteArray(byte[] input)
        {
            var getParamResult = new GetParamResponseV2(client, ParamId).FromByteArray(input);
            if (getParamResult.IsInvalidResult()) return ProtocolResult<DateTime>.InvalidResult(getParamResult.ProtocolVersion, getParamResult.StatusCode, getParamResult.Message);

            var paramResult = (GetSetParamResult)getParamResult;
            if (paramResult.ParamSecuredOrNotExist) return ProtocolResult<DateTime>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForParamSecuredOrNotExists(client, ParamId));

            if (!paramResult.ParamData.Any()) return ProtocolResult<DateTime>.InvalidResult(getParamResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData, GetSetParamResultExtensions.ErrorStringForEmptyData(client, ParamId));

            var revision = STMFirmwareDateVersion.FromHexData(paramResult.ParamData);
            // When FromHexData returns null, the method returns a valid result holding
            // default(DateTime), that is DateTime.MinValue, rather than an error.
            return ProtocolResult<DateTime>.ValidResult(getParamResult.ProtocolVersion, revision?.Date ?? default);
        }
    }
}
