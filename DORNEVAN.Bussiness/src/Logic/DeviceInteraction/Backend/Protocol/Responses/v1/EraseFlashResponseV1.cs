/*
 * Parses the reply to a flash erase. It expects a four-byte message with an NRF flash-erase
 * header, and reports true only when the single result byte at index 3 equals SuccessValue. Empty,
 * wrongly sized or wrongly headed input yields an invalid ProtocolResult instead of an exception.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class EraseFlashResponseV1 : IProtocolResponse<bool>
    {
        private const byte MessageSize = 4;
        private const byte ResultDataIndex = 3;
        private const byte SuccessValue = 0x01;
        
        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // The size must be exact, so index 3 is the last byte and the read below stays in
            // range.
            if (span.Length != MessageSize)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                COMMAND_CODE_TYPE.CMD_CODE_FLASHERASE,
                false))
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_FLASHERASE,
                            false));
            }
            
            // Any byte other than 0x01 counts as failure, with no distinction between different
            // error values.
            var result = (span[ResultDataIndex] == SuccessValue);
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
