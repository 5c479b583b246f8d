/*
 * V2 NRF mode query: a no-data status request in the basic group with the mode command id,
 * answered with a CMD_NRF_ID_MODE_TYPE.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class GetNrfStateRequestV2 : AbstractGetStatusRequestV2NoData<GetNrfStateResponseV2, CMD_NRF_ID_MODE_TYPE, CMD_NRF_ID>
{
    public GetNrfStateRequestV2() : base(SERVER_CODE_TYPE.SERVER_NRF, CMD_GROUP_ID.CMD_GROUP_BASIC, CMD_NRF_ID.CMD_NRF_ID_MODE)
    {
    }
}
