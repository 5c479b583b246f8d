/*
 * Payload-free request for the NRF node's status through the upload-NRF-status command; the reply
 * is a CMD_NRF_ID_MODE_TYPE value.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetNrfStateRequestV1 
    : AbstractRequestV1<GetNrfStateResponseV1, CMD_NRF_ID_MODE_TYPE>
{
    public GetNrfStateRequestV1() : base(SERVER_CODE_TYPE.SERVER_NRF, COMMAND_CODE_TYPE.COMMAND_UPLOAD_NRF_STATUS)
    {
        // do nothing
    }
}
