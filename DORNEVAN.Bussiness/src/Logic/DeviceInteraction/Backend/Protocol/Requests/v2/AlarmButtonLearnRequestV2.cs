/*
 * Run-command request sent to TSTM in the STM/NRF modes group with the id
 * CMD_STM_ID_START_AB_LEARNING; its response type yields a bool.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public sealed class AlarmButtonLearnRequestV2 : 
        AbstractRunCommandRequestV2<AlarmButtonLearnResponseV2, bool, GlobalConf.CMD_STM_ID>
    {
        public AlarmButtonLearnRequestV2() : base(GlobalConf.SERVER_CODE_TYPE.TSTM,
            GlobalConf.CMD_GROUP_ID.ID_GROUP_CMD_MODES_STM_NRF, GlobalConf.CMD_STM_ID.CMD_STM_ID_START_AB_LEARNING)
        {
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // The whole payload is this one status value, appended once on the first ToByteArray.
            commandByteArrayBuilder.AddStatus(GlobalConf.CMD_STATUS.CMD_STM_STATUS_REQUEST_COMPLETED);
        }
    }
}
