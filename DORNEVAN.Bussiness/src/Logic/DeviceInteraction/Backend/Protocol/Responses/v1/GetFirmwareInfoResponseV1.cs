/*
 * Returns the raw version bytes from a version reply sent by the client chosen at construction. It
 * checks that the message is non-empty, at least four bytes long and carries that client's
 * version-command header. It then reads the declared data length from byte 3, checks it against
 * the message and copies exactly that many bytes. The bytes are returned undecoded, so the caller
 * decides what they mean.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class GetFirmwareInfoResponseV1 : IProtocolResponse<byte[]>
    {
        /// <summary>
        /// The command is fixed; only the client in the expected header varies between instances.
        /// </summary>
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_CODE_VERSION;
        private const int MessageSizeMin = 4;
        private const int InfoLenIndex = 0x03;

        private readonly CLIENT_CODE_TYPE client;

        public GetFirmwareInfoResponseV1(CLIENT_CODE_TYPE client)
        {
            this.client = client;
        }

        public ProtocolResult<byte[]> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<byte[]>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // The four-byte minimum makes sure the length byte at index 3 exists before it is
            // read.
            if (span.Length < MessageSizeMin)
            {
                return
                    ProtocolResult<byte[]>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSizeMin));
            }

            if (!span.CheckValidIglaHeader(
                this.client,
                Command,
                false))
            {
                return
                    ProtocolResult<byte[]>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            this.client,
                            Command,
                            false));
            }

            int infoLen = span[InfoLenIndex];
            // The added byte is the length field itself, so a declared length of 3 gives a minimum
            // data length of 4.
            int messageSizeMin = 1 /*info_len */ + infoLen;
            if (!span.CheckForDataLengthIgla(messageSizeMin))
            {
                return
                    ProtocolResult<byte[]>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidData,
                        span.MakeErrorForDataLengthIgla(messageSizeMin));
            }

            // ToArray copies the bytes out of the span, so the returned array does not share
            // memory with input.
            var version = span.SkipIglaHeaderAndTakeData(infoLen).ToArray();
            return ProtocolResult<byte[]>.ValidResult(ProtocolVersion.v1, version);
        }
    }
}
