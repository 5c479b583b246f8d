/*
 * Payload-free request that asks the STM node for its CRC through the upload-CRC command; the
 * reply is parsed into a CRC result.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class CheckCRCRequestV1 
    : AbstractRequestV1<CheckCRCResponseV1, Responses.CRCResult>
{
    public CheckCRCRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_CRC)
    {
        // do nothing
    }
}
