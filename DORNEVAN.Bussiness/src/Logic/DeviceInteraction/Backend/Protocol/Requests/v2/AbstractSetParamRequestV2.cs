/*
 * Base for v2 requests that write a parameter. It fixes the command code to STM_SET_PARAM and the
 * group to None, so a subclass passes only the destination and the parameter id and writes the
 * value in AddData.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractSetParamRequestV2<TResponse, TResult> :
        AbstractRequestV2<TResponse, TResult, GlobalConf.PARAM_ID_TYPE>
        where TResponse : IProtocolResponse<TResult>
    {
        protected AbstractSetParamRequestV2(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.PARAM_ID_TYPE id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_SET_PARAM, GlobalConf.CMD_GROUP_ID.None, id)
        {
        }
    }
}
