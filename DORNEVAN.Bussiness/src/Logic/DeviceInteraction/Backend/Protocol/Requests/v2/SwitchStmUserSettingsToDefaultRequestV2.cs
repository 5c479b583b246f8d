/*
 * Asks the STM node to reset its settings to defaults through an exec-group command, sending a run
 * status and a reset scope; the reply is a CMD_STATUS.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class SwitchStmUserSettingsToDefaultRequestV2 
    : AbstractRunCommandRequestV2<SwitchStmUserSettingsToDefaultResponseV2, CMD_STATUS, CMD_STM_ID>
{
    private readonly bool includeHardware;

    public SwitchStmUserSettingsToDefaultRequestV2(bool includeHardware)
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_EXEC, CMD_STM_ID.CMD_EXEC_SETINGS_SET_DEFAULT)
    {
        this.includeHardware = includeHardware;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The flag picks the scope: true sends the all-user id and false the user-only id, in both
        // cases after the run status.
        commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_RUN).AddCmdId(includeHardware
            ? CMD_ID_PARAM_RES.CMD_ID_PARAM_RES_USER_ALL
            : CMD_ID_PARAM_RES.CMD_ID_PARAM_RES_USER);
    }
}
