/*
 * A protocol request that is also a serializable command. Its type parameters bind it to the
 * response type that parses its reply into TResult. The physical interface can be changed before
 * sending.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests
{
    public interface IProtocolRequest<TResponse, TResult> : ICommandByteArray where TResponse : Responses.IProtocolResponse<TResult>
    {
        void ChangePhysicalInterface(Author.GlobalConf.PHY_IFACE_TYPE iface);
    }
}
