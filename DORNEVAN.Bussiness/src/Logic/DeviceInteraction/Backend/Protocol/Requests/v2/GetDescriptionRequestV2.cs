/*
 * V2 firmware id query: a get-param request for PARAM_ID_DEVICE_FWID on the STM node, with no
 * payload, that returns a string.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class GetDescriptionRequestV2 : AbstractGetParamRequestV2NoData<GetDescriptionResponseV2, string>
{
    public GetDescriptionRequestV2() : base(SERVER_CODE_TYPE.SERVER_STM, PARAM_ID_TYPE.PARAM_ID_DEVICE_FWID)
    {
        // do nothing
    }
}
