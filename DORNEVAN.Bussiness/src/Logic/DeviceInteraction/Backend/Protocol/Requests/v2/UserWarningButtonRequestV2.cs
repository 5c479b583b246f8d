/*
 * Triggers the STM user-fire exec command, sending a run status as the only payload, the same
 * status the evaluation start request sends; the reply is parsed into a CMD_STATUS.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class UserWarningButtonRequestV2 : 
    AbstractRunCommandRequestV2<UserWarningButtonResponseV2, CMD_STATUS, CMD_STM_ID>
{
    public UserWarningButtonRequestV2()
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_USER_FIRE)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_RUN);
    }
}
