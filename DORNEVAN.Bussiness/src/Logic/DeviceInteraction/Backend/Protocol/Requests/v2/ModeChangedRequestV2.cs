/*
 * Sends the NRF node a new mode in the basic group under the mode command id, the same id the NRF
 * state query reads. The mode is the only payload, and the reply is parsed into a mode value.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class ModeChangedRequestV2 : 
    AbstractRunCommandRequestV2<ModeChagedResponseV2, CMD_NRF_ID_MODE_TYPE, CMD_NRF_ID>
{
    private readonly CMD_NRF_ID_MODE_TYPE mode;

    public ModeChangedRequestV2(CMD_NRF_ID_MODE_TYPE mode) 
        : base(SERVER_CODE_TYPE.SERVER_NRF, CMD_GROUP_ID.CMD_GROUP_BASIC, CMD_NRF_ID.CMD_NRF_ID_MODE)
    {
        this.mode = mode;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        commandByteArrayBuilder.AddRFModeType(mode);
    }
}
