/*
 * Parses the protocol v2 answer to CMD_STM_ID_FS_FAPI_FREAD and returns the bytes read. After the
 * empty, length and header checks it hands back the whole payload that follows the header, without
 * interpreting any of it.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос команды чтения из файла: 
    /// [STM][CMD_GROUP_ID_STM_FSFAPI][CMD_STM_ID_FS_FAPI_FREAD...]
    /// </summary>
    public sealed class FReadResponseV2 : IProtocolResponse<Byte[]>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_STM_FSFAPI;
        private const Author.GlobalConf.CMD_FS_ID fs = Author.GlobalConf.CMD_FS_ID.CMD_STM_ID_FS_FAPI_FREAD;

        public ProtocolResult<Byte[]> FromByteArray(byte[] input)
        {
            ReadOnlySpan<byte> message = new ReadOnlySpan<byte>(input);

            if (message.IsEmpty)
            {
                return ProtocolResult<Byte[]>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            // Zero extra length is passed here, unlike the other file answers, since the payload
            // is returned as is whatever its size.
            if (!message.CheckForDataLengthIglaX(0))
            {
                return ProtocolResult<Byte[]>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(0));
            }

            if (!message.CheckValidIglaXHeader(client, command, group, fs))
            {
                return ProtocolResult<Byte[]>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(client, command, group, fs));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            // ToArray copies the payload into a new array, so the result does not share memory
            // with input. If the payload is empty, the result is an empty array.
            return ProtocolResult<Byte[]>.ValidResult(ProtocolVersion.v2, userData.ToArray());
        }
    }
}
