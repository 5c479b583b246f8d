/*
 * V2 vendor query that reads PARAM_ID_VENDOR_INFO from the NRF node through the no-data get-param
 * base, so only the node and parameter id are supplied; the reply is a string.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class GetManufactoryInfoRequestV2 : AbstractGetParamRequestV2NoData<GetManufactoryInfoResponseV2, string>
{
    public GetManufactoryInfoRequestV2() : base(SERVER_CODE_TYPE.SERVER_NRF, PARAM_ID_TYPE.PARAM_ID_VENDOR_INFO)
    {
    }
}
