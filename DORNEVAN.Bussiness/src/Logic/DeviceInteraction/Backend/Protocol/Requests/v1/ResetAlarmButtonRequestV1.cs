/*
 * Builds the v1 request that resets the long range alarm button on the STM server. It uses the
 * alarm parameter command: the parameter id, then StartResetData (0xFF).
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public class ResetAlarmButtonRequestV1 : AbstractRequestV1<ResetAlarmButtonResponseV1, EmptyResult>
    {
        private const byte StartResetData = 0xFF;

        public ResetAlarmButtonRequestV1() : base(SERVER_CODE_TYPE.SCT_STM_SERVER, COMMAND_CODE_TYPE.CT_COM_TO_NRF_DEVICE_SET_ALARM_NEW)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            commandByteArrayBuilder.AddParamId(PARAM_ID_TYPE.UNIQUE_LONG_RANGE_BUTTON_ID)
                                   .AddSingleRawByte(StartResetData);
        }
    }
}
