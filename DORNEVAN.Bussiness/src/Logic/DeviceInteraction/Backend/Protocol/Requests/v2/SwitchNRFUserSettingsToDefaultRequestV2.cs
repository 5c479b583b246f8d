/*
 * Asks the NRF node to restore its user settings to defaults through the basic-group defaults
 * command; the reply is a boolean.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class SwitchNRFUserSettingsToDefaultRequestV2 
    : AbstractRunCommandRequestV2<SwitchNRFUserSettingsToDefaultResponseV2, bool, CMD_NRF_ID>
{
    public SwitchNRFUserSettingsToDefaultRequestV2()
        : base(SERVER_CODE_TYPE.SERVER_NRF, CMD_GROUP_ID.CMD_GROUP_BASIC, CMD_NRF_ID.CMD_NRF_ID_DEV_DEFAULTS_MODIFY)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The payload is a run status followed by the user-settings reset id; unlike the STM
        // variant, there is no option to include hardware settings.
        commandByteArrayBuilder.AddStatus(CMD_STATUS.CMD_STATUS_RUN).AddCmdId(CMD_ID_PARAM_RES.CMD_ID_PARAM_RES_USER);
    }
}
