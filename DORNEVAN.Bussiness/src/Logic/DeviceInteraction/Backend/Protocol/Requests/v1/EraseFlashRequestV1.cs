/*
 * Payload-free request telling the STM node to clear its flash, answered by a boolean result; only
 * the header fields are sent.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class EraseFlashRequestV1 : AbstractRequestV1<EraseFlashResponseV1, bool>
{
    public EraseFlashRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_CLEAR_FLASH)
    {
        // do nothing
    }
}
