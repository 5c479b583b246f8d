/*
 * Extracts an ASCII description string from an NRF info-char reply. The message must be at least
 * four bytes with the right header. Byte 3 then gives the length of the text, that declared length
 * is checked against the data present, and exactly that many bytes are decoded.
 */
using System;
using System.Text;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class GetDescriptionResponseV1 : IProtocolResponse<string>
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

            // Four bytes make sure the length byte at index 3 exists before it is read.
            if (span.Length < MessageSizeMin)
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSizeMin));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                COMMAND_CODE_TYPE.CMD_CODE_INFOCHAR,
                false))
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_INFOCHAR,
                            false));
            }

            int infoLen = span[InfoLenIndex];
            // Counts the length byte itself plus the text: an infoLen of 5 gives 6, which
            // CheckForDataLengthIgla must accept before five text bytes are taken.
            int messageSizeMin = 1 /*info_len */ + infoLen;
            if (!span.CheckForDataLengthIgla(messageSizeMin))
            {
                return
                    ProtocolResult<string>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidData,
                        span.MakeErrorForDataLengthIgla(messageSizeMin));
            }

            var arrRaw = span.SkipIglaHeaderAndTakeData(infoLen).ToArray();
            // Encoding.ASCII turns bytes above 0x7F into '?', so non-ASCII text does not come
            // through intact.
            var result = Encoding.ASCII.GetString(arrRaw);
            return ProtocolResult<string>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
