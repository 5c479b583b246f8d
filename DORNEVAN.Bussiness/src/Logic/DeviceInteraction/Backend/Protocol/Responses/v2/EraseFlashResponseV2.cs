/*
 * Parses the protocol v2 answer to CMD_BOOT_ID_ERASE_FLASH_DATA in the boot group into a Boolean.
 * Empty input, a failed length check and a header mismatch each return an invalid v2 result with
 * its own status code. A frame that passes these checks is judged by a single payload byte.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос команды стирания флеш-паияти устройства: 
    /// [STM][CMD_GROUP_ID_BOOT][CMD_BOOT_ID_ERASE_FLASH_DATA]
    /// </summary>
    public sealed class EraseFlashResponseV2 : IProtocolResponse<Boolean>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE Client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE Command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID Group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_BOOT;
        private const Author.GlobalConf.CMD_BOOT_ID Id = Author.GlobalConf.CMD_BOOT_ID.CMD_BOOT_ID_ERASE_FLASH_DATA;

        /// <summary>
        /// Payload length handed to the length check; the result byte read below is the last of
        /// these ten.
        /// </summary>
        private const Int32 AdditionalDataLength = 10;

        public ProtocolResult<Boolean> FromByteArray(byte[] input)
        {
            ReadOnlySpan<byte> message = new ReadOnlySpan<byte>(input);

            if (message.IsEmpty)
            {
                return ProtocolResult<Boolean>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            // Size is checked before the header, so a short frame reports ErrorInvalidMessageSize
            // rather than a header error.
            if (!message.CheckForDataLengthIglaX(AdditionalDataLength))
            {
                return ProtocolResult<Boolean>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            }

            if (!message.CheckValidIglaXHeader(Client, Command, Group, Id))
            {
                return ProtocolResult<Boolean>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            // Only the tenth payload byte (index 9) is examined, and only 0x01 counts as success;
            // for example, 0x00 or 0x02 there yields false. The other nine bytes are not read.
            var result = userData[9] == 0x01;

            return ProtocolResult<Boolean>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
