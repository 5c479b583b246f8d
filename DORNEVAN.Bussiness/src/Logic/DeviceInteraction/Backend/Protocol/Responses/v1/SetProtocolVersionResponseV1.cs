/*
 * Parses the hub's reply to setting the protocol version into a NumericVersion. The frame must be
 * exactly 7 bytes, with a header from CLIENT_HUB and HUB_SET_PROTOCOL. Two 16-bit values are then
 * read from the raw array: the major version at index 3 and the minor version at index 5.
 */
using System;
using Author;
using IglaLib;
using HexLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class SetProtocolVersionResponseV1 : IProtocolResponse<NumericVersion>
    {
        /// <summary>
        /// An exact size of 7 covers a 3-byte start plus two 2-byte numbers at indices 3 and 5.
        /// </summary>
        private const int MessageSize = 7;
        private const int MajorVersionIndex = 3;
        private const int MinorVersionIndex = 5;
        
        public ProtocolResult<NumericVersion> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array also yields an empty span, so it is reported here.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<NumericVersion>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // Exact equality makes the two 16-bit reads below stay in range: the minor read at
            // index 5 covers bytes 5 and 6, the last two.
            if (buffer.Length != MessageSize)
            {
                return ProtocolResult<NumericVersion>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB, GlobalConf.COMMAND_CODE_TYPE.HUB_SET_PROTOCOL))
            {
                return ProtocolResult<NumericVersion>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB,
                        GlobalConf.COMMAND_CODE_TYPE.HUB_SET_PROTOCOL));
            }

            // The byte order is decided by BinUtils.UInt16FromByteArray; each read uses two bytes
            // starting at the given index.
            var major = BinUtils.UInt16FromByteArray(input, MajorVersionIndex);
            var minor = BinUtils.UInt16FromByteArray(input, MinorVersionIndex);
            var version = new NumericVersion(major, minor);
            return ProtocolResult<NumericVersion>.ValidResult(ProtocolVersion.v1, version);
        }
    }
}
