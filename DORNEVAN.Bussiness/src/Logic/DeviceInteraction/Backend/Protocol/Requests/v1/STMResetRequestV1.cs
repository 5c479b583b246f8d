using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    /// <summary>
    /// Builds the v1 STM reset request, addressed to the nRF client. It does not override AddData,
    /// so it uses whatever payload AbstractRequestV1 writes by default.
    /// </summary>
    public sealed class STMResetRequestV1 : AbstractRequestV1<STMResetResponseV1, EmptyResult>
    {
        public STMResetRequestV1() : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_STM_RESET)
        {

        }
    }
}
