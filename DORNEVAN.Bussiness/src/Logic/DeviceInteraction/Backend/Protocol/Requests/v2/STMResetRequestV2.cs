/*
 * Resets the STM node through the exec-group reset command; the reply is a CMD_STATUS.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class STMResetRequestV2 
    : AbstractRunCommandRequestV2<STMResetResponseV2, CMD_STATUS, CMD_STM_ID>
{
    private readonly bool includeStatusRun;

    public STMResetRequestV2(bool includeStatusRun) : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_RESET)
    {
        this.includeStatusRun = includeStatusRun;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // With the flag off, nothing is added here; with it on, a single run status is added, so
        // the caller picks which form is sent.
        if (includeStatusRun)
        {
            commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_RUN);
        }
    }
}
