/*
 * Reads the NRF mode from the STM map-mode reply. The reply must be exactly four bytes with the
 * STM map-mode header, and its single byte at index 3 becomes a CMD_NRF_ID_MODE_TYPE value.
 * Failures return an invalid ProtocolResult instead of throwing.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    using System;
    using Author.GlobalConf;
    
    public class GetNrfStateResponseV1 : IProtocolResponse<CMD_NRF_ID_MODE_TYPE>
    { 
        private const byte MessageSize = 4;
        private const byte ModeTypeIndex = 3;
        
        public ProtocolResult<CMD_NRF_ID_MODE_TYPE> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // The size must be exactly four, so index 3 is the last byte and always present.
            if (span.Length != MessageSize)
            {
                return
                    ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                COMMAND_CODE_TYPE.CMD_CODE_MAPMODE,
                false))
            {
                return
                    ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                            COMMAND_CODE_TYPE.CMD_CODE_MAPMODE,
                            false));
            }

            // A plain cast with no Enum.IsDefined check, so a byte matching no named mode still
            // comes back as a valid result holding that number.
            var nrfState = (CMD_NRF_ID_MODE_TYPE)span[ModeTypeIndex];
            return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.ValidResult(ProtocolVersion.v1, nrfState);
        }
    }
}
