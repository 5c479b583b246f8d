/*
 * V2 STM status query: a no-data status request in the boot group for the boot-state id, parsed
 * into a GetStateResult just as in the V1 form.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class GetStmStateRequestV2 : AbstractGetStatusRequestV2NoData<GetStmStateResponseV2, GetStateResult, CMD_BOOT_ID>
{
    public GetStmStateRequestV2() : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_BOOT, CMD_BOOT_ID.CMD_BOOT_ID_STATE)
    {
        // do nothing
    }
}
