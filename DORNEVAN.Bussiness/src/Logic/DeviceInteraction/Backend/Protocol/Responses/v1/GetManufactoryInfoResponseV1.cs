/*
 * Extracts the manufacturing info string from an STM reply with the same steps as the description
 * reply, but expects the STM client and the manufactory-info command in the header. It requires a
 * non-empty message of at least four bytes with that header. It reads the text length from byte 3,
 * checks it against the data present and decodes exactly that many bytes as ASCII. Each failure
 * returns an invalid ProtocolResult with its own status code.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    using System.Text;

    public class GetManufactoryInfoResponseV1 : IProtocolResponse<string>
    {
        private const int MessageSizeMin = 4;
        private const int InfoLenIndex = 0x03;

        public ProtocolResult<string> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            if (span.Length < MessageSizeMin)
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSizeMin));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                COMMAND_CODE_TYPE.CMD_CODE_MANUFACTORYINFO,
                false))
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                            COMMAND_CODE_TYPE.CMD_CODE_MANUFACTORYINFO,
                            false));
            }

            // Byte 3 is read only after the four-byte minimum check, so it is always in range
            // here.
            int infoLen = span[InfoLenIndex];
            int messageSizeMin = 1 /*info_len */ + infoLen;
            // A declared length larger than the data present is reported as ErrorInvalidData,
            // separate from the size error above.
            if (!span.CheckForDataLengthIgla(messageSizeMin))
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidData,
                        span.MakeErrorForDataLengthIgla(messageSizeMin));
            }

            var arrRaw = span.SkipIglaHeaderAndTakeData(infoLen).ToArray();
            var result = Encoding.ASCII.GetString(arrRaw);
            return ProtocolResult<string>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
