/*
 * Concrete run-command base for requests whose frame has no payload. Its constructor is protected,
 * so instances come only from subclasses such as FCloseRequestV2, which fix the destination, group
 * and id.
 */
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public class RunCommandRequestV2NoData<TResponse, TResult, TId> :
        AbstractRunCommandRequestV2<TResponse, TResult, TId>
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        protected RunCommandRequestV2NoData(GlobalConf.SERVER_CODE_TYPE dest, GlobalConf.CMD_GROUP_ID idGroup,
            TId id) :
            base(dest, idGroup, id)
        {
        }

        /// <summary>
        /// Sealed and empty, so a run-command frame built here carries only its header fields.
        /// </summary>
        protected sealed override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
        }
        
    }
}
