/*
 * Parses a six-byte event-set reply for a client given at construction, so one class serves
 * event-set replies from different clients. It checks for empty input, the exact length, and a
 * header built from that client and the event-set command. It then maps the status byte at index 5
 * to true only when it is 0x01, and failures return an invalid ProtocolResult.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    using System;
    using Author.GlobalConf;

    internal class GenericSetEventResponseV1 : IProtocolResponse<bool>
    {
        private const byte MessageSize = 6;
        private const byte ResultTypeIndex = 5;
        private const byte SuccessValue = 0x01;
        
        /// <summary>
        /// The client code the reply header must carry; it varies per instance while the command
        /// stays fixed.
        /// </summary>
        private readonly CLIENT_CODE_TYPE client;
        private readonly EVENT_ID_TYPE eventId;

        public GenericSetEventResponseV1(CLIENT_CODE_TYPE client, EVENT_ID_TYPE eventId)
        {
            this.client = client;
            this.eventId = eventId;
        }
        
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

            // The length must be exactly six, so index 5 is the last byte and always present.
            if (span.Length != MessageSize)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(
                this.client,
                COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                false))
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            this.client,
                            COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                            false));
            }

            // Any value but 0x01 becomes false.
            var result = (span[ResultTypeIndex] == 0x01);
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
