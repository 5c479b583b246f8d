/*
 * Builds the v1 request that tells the nRF client to change mode. The payload is only the mode
 * cast to one byte.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class ModeChangedRequestV1 : AbstractRequestV1<ModeChangedResponseV1, CMD_NRF_ID_MODE_TYPE>
    {
        public CMD_NRF_ID_MODE_TYPE Mode { get; }

        public ModeChangedRequestV1(CMD_NRF_ID_MODE_TYPE mode) : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_NRF_MODE_CHANGE)
        {
            Mode = mode;
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            commandByteArrayBuilder.AddSingleRawByte((byte)Mode);
        }
    }
}
