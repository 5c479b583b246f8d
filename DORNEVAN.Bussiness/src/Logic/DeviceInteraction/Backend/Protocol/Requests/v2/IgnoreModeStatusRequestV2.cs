/*
 * Polls the STM evaluation command with a no-data status request. It shares its response type with
 * the start request, so both replies parse into the same start result.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

// this is not public for security consideration
internal sealed class IgnoreModeStatusRequestV2 : AbstractGetStatusRequestV2NoData<
    IgnoreModeStartResponseV2, IgnoreModeStartResult<CMD_STATUS>, CMD_STM_ID>
{
    public IgnoreModeStatusRequestV2() 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_EVALUATION)
    {
        // do nothing
    }
}
