/*
 * Base for v2 requests that set a status. It fixes the command code to STM_SET_STATUS and passes
 * the caller's destination, group and typed id through; subclasses write their payload in AddData.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractSetStatusRequestV2<TResponse, TResult, TId> :
        AbstractRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected AbstractSetStatusRequestV2(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID groupId,
            TId id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_SET_STATUS, groupId, id)
        {
        }
    }
}
