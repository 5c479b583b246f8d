/*
 * Payload-free full-reset command addressed to the NRF node rather than the STM node; its response
 * is typed with an empty result.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class FullResetRequestV1 
    : AbstractRequestV1<FullResetResponseV1, EmptyResult>
{
    public FullResetRequestV1() : base(SERVER_CODE_TYPE.SERVER_NRF, COMMAND_CODE_TYPE.COMMAND_FULL_RESET)
    {
        // do nothing
    }
}
