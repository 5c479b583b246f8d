/*
 * Stops the STM evaluation command, using the same group and command id as the start and status
 * requests; the reply is a CMD_STATUS.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

// this is not public for security consideration
internal sealed class IgnoreModeStopRequestV2 
    : AbstractRunCommandRequestV2<IgnoreModeStopResponseV2, CMD_STATUS, CMD_STM_ID>
{
    public IgnoreModeStopRequestV2() 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_EVALUATION)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The stop status, in place of run, is what sets this payload apart from the start
        // request's payload.
        commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_STOP);
    }
}
