/*
 * Parses the reset-alarm-button reply by running SetParamResponseV1 with CLIENT_TSTM as the
 * expected client. Any failure is passed on with the same version, status code and message. On
 * success the parameter data is dropped and an EmptyResult is returned.
 */
using Author;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class ResetAlarmButtonResponseV1 : IProtocolResponse<EmptyResult>
    {
        public ProtocolResult<EmptyResult> FromByteArray(byte[] input)
        {
            // A new parser is built on every call; it holds nothing except the client code.
            var responseBase = new SetParamResponseV1(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM);
            var responseBaseResult = responseBase.FromByteArray(input);
            // The invalid result is rebuilt field by field because the result type changes from
            // GetSetParamResult to EmptyResult.
            if (responseBaseResult.IsInvalidResult())
            {
                return ProtocolResult<EmptyResult>.InvalidResult(responseBaseResult.ProtocolVersion,
                    responseBaseResult.StatusCode, responseBaseResult.Message);
            }
            
            return ProtocolResult<EmptyResult>.ValidResult(responseBaseResult.ProtocolVersion, new EmptyResult());
        }
    }
}
