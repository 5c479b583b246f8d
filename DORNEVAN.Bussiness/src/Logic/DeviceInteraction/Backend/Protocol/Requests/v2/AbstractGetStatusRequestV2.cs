/*
 * Base for v2 requests that read a status. It fixes the command code to STM_GET_STATUS and passes
 * the caller's group and typed id through unchanged. Subclasses still write their own payload in
 * AddData.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractGetStatusRequestV2<TResponse, TResult, TId> :
        AbstractRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected AbstractGetStatusRequestV2(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID groupId,
            TId id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_GET_STATUS, groupId, id)
        {
        }
    }
}
