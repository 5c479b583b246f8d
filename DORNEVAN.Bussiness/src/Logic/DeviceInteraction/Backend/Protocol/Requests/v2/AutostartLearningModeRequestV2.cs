/*
 * Run-command request sent to TSTM in the STM/NRF modes group with the id
 * CMD_STM_ID_START_LEARNING; its response type yields a LearningModeResult.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public sealed class AutostartLearningModeRequestV2 : 
        AbstractRunCommandRequestV2<AutostartLearningModeResponseV2,LearningModeResult, GlobalConf.CMD_STM_ID>
    {
        public AutostartLearningModeRequestV2() : base(GlobalConf.SERVER_CODE_TYPE.TSTM,
            GlobalConf.CMD_GROUP_ID.ID_GROUP_CMD_MODES_STM_NRF, GlobalConf.CMD_STM_ID.CMD_STM_ID_START_LEARNING)
        {
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // The only payload is this status value; AbstractRequestV2 appends it once, on the
            // first ToByteArray call.
            commandByteArrayBuilder.AddStatus(GlobalConf.CMD_STATUS.CMD_STM_STATUS_REQUEST_COMPLETED);
        }
    }
}
