/*
 * Payload-free request for the STM node's status through the upload-status command; the response
 * is parsed into a GetStateResult.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetStateRequestV1 : AbstractRequestV1<GetStateResponseV1, GetStateResult>
{
    public GetStateRequestV1() 
        : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_STATUS)
    {
        // do nothing
    }
}
