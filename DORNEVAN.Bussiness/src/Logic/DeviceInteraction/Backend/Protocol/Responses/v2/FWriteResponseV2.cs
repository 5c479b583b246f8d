/*
 * Parses the protocol v2 answer to CMD_STM_ID_FS_FAPI_FWRITE into an Int32 count. Empty input, a
 * failed four-byte length check and a header mismatch each yield an invalid v2 result with its own
 * status code. Otherwise the first four payload bytes become the result.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос команды записи в файл: 
    /// [STM][CMD_GROUP_ID_STM_FSFAPI][CMD_STM_ID_FS_FAPI_FWRITE...]
    /// </summary>
    public sealed class FWriteResponseV2 : IProtocolResponse<Int32>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_STM_FSFAPI;
        private const Author.GlobalConf.CMD_FS_ID fs = Author.GlobalConf.CMD_FS_ID.CMD_STM_ID_FS_FAPI_FWRITE;
        private const Int32 AdditionalDataLength = sizeof(Int32);   // Кол-во записанных байт.

        public ProtocolResult<Int32> FromByteArray(byte[] input)
        {
            ReadOnlySpan<byte> message = new ReadOnlySpan<byte>(input);

            if (message.IsEmpty)
            {
                return ProtocolResult<Int32>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            // The four-byte requirement here matches the slice read below.
            if (!message.CheckForDataLengthIglaX(AdditionalDataLength))
            {
                return ProtocolResult<Int32>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            }

            // A header for another file command, such as the FREAD answer, is rejected here with
            // ErrorInvalidHeader.
            if (!message.CheckValidIglaXHeader(client, command, group, fs))
            {
                return ProtocolResult<Int32>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(client, command, group, fs));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            // BitConverter uses the platform's byte order, which is little-endian on common .NET
            // targets, so payload bytes 00 02 00 00 give 512 there. Only the first four payload
            // bytes are read, and any further bytes are ignored.
            var result = BitConverter.ToInt32(userData.Slice(0, sizeof(Int32)).ToArray(), 0);

            return ProtocolResult<Int32>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
