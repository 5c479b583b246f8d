/*
 * Base for v2 status-read requests that have no payload. It sends STM_GET_STATUS with the caller's
 * destination, group and typed id.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractGetStatusRequestV2NoData<TResponse, TResult, TId> :
        AbstractRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected AbstractGetStatusRequestV2NoData(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID groupId,
            TId id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_GET_STATUS, groupId, id)
        {
        }
        
        /// <summary>
        /// Sealed and empty, so the frame holds only what the constructor set, and subclasses
        /// cannot add data after it.
        /// </summary>
        protected sealed override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
        }
    }
}
