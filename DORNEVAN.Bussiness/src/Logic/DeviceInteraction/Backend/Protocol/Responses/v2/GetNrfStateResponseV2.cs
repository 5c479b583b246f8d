/*
 * Reads the NRF mode from a state response. GetStateResponseV2 validates the frame for the NRF
 * client, the STATE group and the MODE id, and returns the bytes after the header. This class
 * turns the first of those bytes into a CMD_NRF_ID_MODE_TYPE value. Failures from the inner parser
 * are passed on with their status and message unchanged.
 */
using static System.Runtime.CompilerServices.Unsafe;
using DORNEVAN.Common.Text;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetNrfStateResponseV2 : IProtocolResponse<CMD_NRF_ID_MODE_TYPE>
    {
        private const CMD_GROUP_ID CmdGroup = CMD_GROUP_ID.STATE;

        private const CMD_NRF_ID Id = CMD_NRF_ID.MODE;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.NRF;

        public ProtocolResult<CMD_NRF_ID_MODE_TYPE> FromByteArray(byte[] input)
        {
            var getStateResult = new GetStateResponseV2<CMD_NRF_ID>(Client, CmdGroup, Id).FromByteArray(input);
            if (getStateResult.IsInvalidResult()) return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(getStateResult.ProtocolVersion, getStateResult.StatusCode, getStateResult.Message);

            var bytesAsSpan = getStateResult.AsSpan();
            // The inner parser can hand back a payload of any length, so an empty payload is
            // reported as ErrorInvalidData, with its length (0) in the message.
            if (bytesAsSpan.IsEmpty) 
                return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(getStateResult.ProtocolVersion, ProtocolStatusCode.ErrorInvalidData,
                    ZeroString.Format("Invalid user data length [{0}] bytes; Required: 1 byte; Unable to get [{1}] from it.", bytesAsSpan.Length, typeof(CMD_NRF_ID_MODE_TYPE)));
            
            var value = bytesAsSpan[0];
            // Only the first byte is used, and it is reinterpreted as the enum without checking
            // that it names a defined member.
            var result = As<byte, CMD_NRF_ID_MODE_TYPE>(ref value);
            return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.ValidResult(getStateResult.ProtocolVersion, result);
        }
    }
}
