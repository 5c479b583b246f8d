/*
 * Run-command request with no payload that sends CMD_FS_CLOSE in the file-system group to TSTM;
 * its response yields a CMD_FS_ID_CLOSE_TYPE value.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public sealed class FCloseRequestV2 : RunCommandRequestV2NoData<FCloseResponseV2, GlobalConf.CMD_FS_ID_CLOSE_TYPE, GlobalConf.CMD_FS_ID>
    {
        public FCloseRequestV2() : base(
            GlobalConf.SERVER_CODE_TYPE.TSTM,
            GlobalConf.CMD_GROUP_ID.ID_GROUP_CMD_FS,
            GlobalConf.CMD_FS_ID.CMD_FS_CLOSE  
        )
        {
        }
    }
}
