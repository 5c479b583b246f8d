/*
 * Payload-free request asking the NRF node for vendor information through the upload-vendor
 * command; the reply is parsed into a string.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetManufactoryInfoRequestV1 
    : AbstractRequestV1<GetManufactoryInfoResponseV1, string>
{
    public GetManufactoryInfoRequestV1() : base(SERVER_CODE_TYPE.SERVER_NRF, COMMAND_CODE_TYPE.COMMAND_UPLOAD_VENDOR)
    {
        // do nothing
    }
}
