/*
 * Status codes for protocol replies. Only Success passes IsValidResult.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol
{
    public enum ProtocolStatusCode
    {
        Success,
        ErrorEmptyInput,
        ErrorInvalidMessageSize,
        ErrorInvalidHeader,
        ErrorInvalidData,
    }
}
