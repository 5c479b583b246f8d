/*
 * Writes a go-to-bootloader trigger to the STM boot-state id through a set-status request; the STM
 * state query reads this same id, and the reply is a boolean.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class JumpToBootloaderRequestV2 : AbstractSetStatusRequestV2<JumpToBootloaderResponseV2, bool, CMD_BOOT_ID>
{
    public JumpToBootloaderRequestV2() : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_BOOT, CMD_BOOT_ID.CMD_BOOT_ID_STATE)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        commandByteArrayBuilder.AddByte(TRG.TRG_GO_BOOT);
    }
}
