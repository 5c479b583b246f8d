/*
 * Base for v2 parameter-read requests whose frame has no payload. It sends STM_GET_PARAM with
 * group None, and the subclass supplies only the destination and the parameter id.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractGetParamRequestV2NoData<TResponse, TResult> :
        AbstractRequestV2<TResponse, TResult, GlobalConf.PARAM_ID_TYPE>
        where TResponse : IProtocolResponse<TResult>
    {
        protected AbstractGetParamRequestV2NoData(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.PARAM_ID_TYPE id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_GET_PARAM, GlobalConf.CMD_GROUP_ID.None, id)
        {
        }

        /// <summary>
        /// Sealed and empty, so ToByteArray sends the header fields alone and no subclass can
        /// append bytes.
        /// </summary>
        protected sealed override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
        }
    }
}
