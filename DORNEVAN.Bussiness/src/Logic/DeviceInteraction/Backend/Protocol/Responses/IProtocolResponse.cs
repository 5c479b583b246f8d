/*
 * Parses raw reply bytes into a ProtocolResult of the request's result type.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses
{
    public interface IProtocolResponse<TResult>
    {
        ProtocolResult<TResult> FromByteArray(byte[] input);
    }
}
