/*
 * Parses the reply to resetting user settings to defaults into a bool, for a client code given at
 * construction. The frame must be exactly 6 bytes, with a header from that client and the command
 * code OLD_STM_IGNORE_LEARNING_STATUS. Success is byte 5 equal to 0x01.
 */
using System;
using Author;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class SwitchUserSettingsToDefaultResponseV1 : IProtocolResponse<bool>
    {
        private const int MessageSize = 6;
        private const int ResultTypeIndex = 5;
        /// <summary>
        /// Any value other than 0x01 gives a valid result of false, not an invalid one.
        /// </summary>
        private const byte SuccessValue = 0x01;

        private readonly GlobalConf.CLIENT_CODE_TYPE client;

        public SwitchUserSettingsToDefaultResponseV1(GlobalConf.CLIENT_CODE_TYPE client)
        {
            this.client = client;
        }
        
        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null array also produces an empty span and lands here.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // The length must be exactly 6; for example, a 7-byte frame is rejected even though
            // index 5 could be read.
            if (buffer.Length != MessageSize)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            // The header is checked with the command code OLD_STM_IGNORE_LEARNING_STATUS, the same
            // code that the ignore-mode parsers expect.
            if (!buffer.CheckValidIglaHeader(client, GlobalConf.COMMAND_CODE_TYPE.OLD_STM_IGNORE_LEARNING_STATUS))
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(client, GlobalConf.COMMAND_CODE_TYPE.OLD_STM_IGNORE_LEARNING_STATUS));
            }

            // Index 5 is the last byte of the 6-byte frame.
            var data = buffer[ResultTypeIndex] == SuccessValue;
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, data);
        }
    }
}
