/*
 * Payload-free firmware-info request whose target node is chosen by the caller, unlike the V1
 * requests here that fix STM or NRF; the result is raw bytes.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetFirmwareInfoRequestV1 : AbstractRequestV1<GetFirmwareInfoResponseV1, byte[]>
{
    public GetFirmwareInfoRequestV1(SERVER_CODE_TYPE target) 
        : base(target, COMMAND_CODE_TYPE.COMMAND_UPLOAD_FW_INFO)
    {
        // do nothing
    }
}
