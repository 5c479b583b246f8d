/*
 * Starts the STM evaluation command in the exec group by sending a run status; the status and stop
 * requests target the same command id.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

// this is not public for security consideration
internal sealed class IgnoreModeStartRequestV2 : AbstractRunCommandRequestV2<
    IgnoreModeStartResponseV2, IgnoreModeStartResult<CMD_STATUS>, CMD_STM_ID>
{
    public IgnoreModeStartRequestV2()
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_EVALUATION)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The run status is the whole payload; the stop request sends the stop status in the same
        // place.
        commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_RUN);
    }
}
