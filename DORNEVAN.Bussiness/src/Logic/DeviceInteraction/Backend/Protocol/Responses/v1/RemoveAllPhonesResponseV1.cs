/*
 * Parses the hub's reply to removing all phones into a bool. The checks run in order: not empty,
 * at least 4 bytes, then a header from CLIENT_HUB with HUB_RESET_PHONES.
 */
using System;
using Author;
using HexLib;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class RemoveAllPhonesResponseV1 : IProtocolResponse<bool>
    {
        private const int MessageSize = 4;
        private const int ResultValueIndex = 3;
        /// <summary>
        /// Only 0x01 means success; every other byte value gives a valid result of false.
        /// </summary>
        private const byte SuccessValue = 0x01;
        
        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array becomes an empty span, so it also lands here.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // This is a minimum length, so extra trailing bytes are accepted and ignored.
            if (buffer.Length < MessageSize)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }
            
            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB, GlobalConf.COMMAND_CODE_TYPE.HUB_RESET_PHONES))
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB,
                        GlobalConf.COMMAND_CODE_TYPE.HUB_RESET_PHONES));
            }

            // For example, a byte of 0x01 gives true, while 0x00 or 0x02 give false; both are
            // still reported as valid results.
            var data = buffer[ResultValueIndex] == SuccessValue;
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, data);
        }
    }
}
