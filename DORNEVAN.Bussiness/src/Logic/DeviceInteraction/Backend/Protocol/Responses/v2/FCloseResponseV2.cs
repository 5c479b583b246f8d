/*
 * Parses the protocol v2 answer to CMD_STM_ID_FS_FAPI_FCLOSE from the STM_FSFAPI group into a
 * CMD_FS_ID_CLOSE_TYPE. FromByteArray checks for empty input, the one-byte payload length and the
 * expected header. At the first failure it returns an invalid v2 result with a distinct status
 * code, and a frame that passes all three always yields a valid result.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос команды закрытия файла из указанного раздела: 
    /// [STM][CMD_GROUP_ID_STM_FSFAPI][CMD_STM_ID_FS_FAPI_FCLOSE...]
    /// </summary>
    public sealed class FCloseResponseV2 : IProtocolResponse<CMD_FS_ID_CLOSE_TYPE>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_STM_FSFAPI;
        private const Author.GlobalConf.CMD_FS_ID fs = Author.GlobalConf.CMD_FS_ID.CMD_STM_ID_FS_FAPI_FCLOSE;
        /// <summary>
        /// One status byte is expected after the header.
        /// </summary>
        private const Int32 AdditionalDataLength = 1;
        /// <summary>
        /// The device reports success as zero; any other byte is treated as a close error.
        /// </summary>
        private const Byte SuccessCode = 0x00;

        public ProtocolResult<CMD_FS_ID_CLOSE_TYPE> FromByteArray(byte[] input)
        {
            ReadOnlySpan<byte> message = new ReadOnlySpan<byte>(input);

            if (message.IsEmpty)
            {
                return ProtocolResult<CMD_FS_ID_CLOSE_TYPE>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            if (!message.CheckForDataLengthIglaX(AdditionalDataLength))
            {
                return ProtocolResult<CMD_FS_ID_CLOSE_TYPE>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            }

            if (!message.CheckValidIglaXHeader(client, command, group, fs))
            {
                return ProtocolResult<CMD_FS_ID_CLOSE_TYPE>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(client, command, group, fs));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            // The comparison is exact: 0x00 gives FCloseOk, and any other byte, for example 0x01
            // or 0xFF, gives FCloseError. Both are wrapped as a valid protocol result, so the
            // failure travels in the value.
            var result = userData[0] == SuccessCode ?
                CMD_FS_ID_CLOSE_TYPE.FCloseOk :
                CMD_FS_ID_CLOSE_TYPE.FCloseError;

            return ProtocolResult<CMD_FS_ID_CLOSE_TYPE>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
