/*
 * Run-command request sent to TSTM in the ID_GROUP_CMD_OTHER group with the boot id
 * CMD_BOOT_ERASE_FLASH; its response yields a bool.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public sealed class EraseFlashRequestV2 : AbstractRunCommandRequestV2<EraseFlashResponseV2, bool, GlobalConf.CMD_BOOT_ID>
    {
        public EraseFlashRequestV2() : base(GlobalConf.SERVER_CODE_TYPE.TSTM,
            GlobalConf.CMD_GROUP_ID.ID_GROUP_CMD_OTHER, GlobalConf.CMD_BOOT_ID.CMD_BOOT_ERASE_FLASH)
        {
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // A single byte selects what to erase; here it is always CMD_BOOT_ERASE_FLASH_FW.
            commandByteArrayBuilder.AddByte(GlobalConf.FLASH_CMD_TYPE.CMD_BOOT_ERASE_FLASH_FW);
        }
    }
}
