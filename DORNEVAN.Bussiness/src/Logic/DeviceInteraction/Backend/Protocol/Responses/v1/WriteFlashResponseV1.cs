/*
 * Parses the reply to a flash-write step into a UInt16. The frame must be exactly 5 bytes, with a
 * header from CLIENT_TSTM and MODEM_UPDATE_FLASH. The value is a 16-bit number read from the raw
 * array at index 3.
 */
using System;
using Author;
using HexLib;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class WriteFlashResponseV1 : IProtocolResponse<UInt16>
    {
        private const int MessageSize = 5;
        /// <summary>
        /// Start of the 16-bit value; with a 5-byte frame it covers bytes 3 and 4, the last two.
        /// </summary>
        private const int NextCommandIndex = 3;

        public ProtocolResult<UInt16> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array also gives an empty span, so it is reported as ErrorEmptyInput.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<UInt16>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }

            // The exact length keeps the two-byte read at index 3 in range; a 4-byte frame is
            // rejected here before any read.
            if (buffer.Length != MessageSize)
            {
                return ProtocolResult<UInt16>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }
            
            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM, GlobalConf.COMMAND_CODE_TYPE.MODEM_UPDATE_FLASH))
            {
                return ProtocolResult<UInt16>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader, 
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM,
                        GlobalConf.COMMAND_CODE_TYPE.MODEM_UPDATE_FLASH));
            }

            // The byte order of the two bytes is decided by BinUtils.UInt16FromByteArray, not by
            // this class.
            var result = BinUtils.UInt16FromByteArray(input, NextCommandIndex);
            return ProtocolResult<UInt16>.ValidResult(ProtocolVersion.v1, result);

        }
    }
}
