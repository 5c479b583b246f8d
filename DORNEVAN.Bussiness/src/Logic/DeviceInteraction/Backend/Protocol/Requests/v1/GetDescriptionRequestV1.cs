/*
 * Payload-free request asking the STM node for its firmware id through the upload-FWID command;
 * the reply is parsed into a string.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetDescriptionRequestV1 
    : AbstractRequestV1<GetDescriptionResponseV1, string>
{
    public GetDescriptionRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_FWID)
    {
        // do nothing
    }
}
