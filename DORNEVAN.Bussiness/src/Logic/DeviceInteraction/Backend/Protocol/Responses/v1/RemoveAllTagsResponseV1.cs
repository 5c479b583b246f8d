/*
 * Parses the hub's reply to removing all tags into a bool. The checks are: a non-empty input,
 * exactly 4 bytes, and a header from CLIENT_HUB with HUB_RESET_TAGS.
 */
using System;
using Author;
using IglaLib;
using HexLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class RemoveAllTagsResponseV1 : IProtocolResponse<bool>
    {
        private const int MessageSize = 4;
        private const int ResultValueIndex = 3;
        /// <summary>
        /// Only 0x01 counts as success; any other value still gives a valid result, set to false.
        /// </summary>
        private const byte SuccessValue = 0x01;
        
        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array is treated as empty here.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // The length must be exactly 4, so a frame with trailing bytes is rejected, unlike in
            // RemoveAllPhonesResponseV1.
            if (buffer.Length != MessageSize)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }
            
            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB, GlobalConf.COMMAND_CODE_TYPE.HUB_RESET_TAGS))
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB,
                        GlobalConf.COMMAND_CODE_TYPE.HUB_RESET_TAGS));
            }

            // The byte at index 3 is the last byte of the frame; for example, 0x01 gives true and
            // 0x00 gives false.
            var data = buffer[ResultValueIndex] == SuccessValue;
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, data);
        }
    }
}
