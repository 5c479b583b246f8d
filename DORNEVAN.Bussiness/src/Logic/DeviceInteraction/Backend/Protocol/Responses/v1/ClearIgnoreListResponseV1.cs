/*
 * Parses the reply to clearing the ignore list. The reply must be exactly six bytes with an NRF
 * event-set header, and the result is true only when byte 5 is 0x01. Failures return an invalid
 * ProtocolResult carrying a status code and a description rather than throwing.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class ClearIgnoreListResponseV1 : IProtocolResponse<bool>
    {
        private const byte MessageSize = 6;
        private const byte ResultTypeIndex = 5;

        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            // Null input also takes this branch, since a span over a null array is empty.
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // The size must be exactly six, so index 5, read below, is the last byte and always
            // present.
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
                COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                false))
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                            false));
            }
            
            // Any value other than 0x01, including error codes, maps to false, so the caller
            // cannot tell those values apart.
            var result = (span[ResultTypeIndex] == 0x01);
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
