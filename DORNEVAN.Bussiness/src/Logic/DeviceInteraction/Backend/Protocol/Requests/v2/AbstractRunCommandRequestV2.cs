/*
 * Base for v2 requests that run a command. It fixes the command code to STM_RUN_COMMAND and passes
 * the caller's destination, group and typed id through; subclasses decide the payload in AddData.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractRunCommandRequestV2<TResponse, TResult, TId> :
        AbstractRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected AbstractRunCommandRequestV2(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID idGroup,
            TId id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_RUN_COMMAND, idGroup, id)
        {
        }
    }
}
