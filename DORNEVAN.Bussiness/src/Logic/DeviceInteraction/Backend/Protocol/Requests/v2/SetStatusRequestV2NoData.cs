/*
 * Set-status request base with an empty payload. It sends STM_SET_STATUS with the caller's
 * destination, group and id, and only subclasses can construct it because the constructor is
 * protected.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public class SetStatusRequestV2NoData<TResponse, TResult, TId> :
        AbstractRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected SetStatusRequestV2NoData(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID groupId,
            TId id) :
            base(dest, GlobalConf.COMMAND_CODE_TYPE.STM_SET_STATUS, groupId, id)
        {
        }
        
        /// <summary>
        /// Empty by default but not sealed, so a subclass may still override it and add data.
        /// </summary>
        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
        }
    }
}
