/*
 * Parses the protocol v2 answer to CMD_STM_ID_RF_LEARNING_MODE_ON_ALARM_OFF into a
 * LearningModeResult. FromByteArray returns an invalid v2 result for empty input, for a failed
 * length check for one CMD_STATUS, or for a header that does not match the main client, RF group
 * and this id. Otherwise it maps the first payload byte to one of three outcomes.
 */
using System;
using System.Runtime.CompilerServices;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос команды старта автообучения: 
    /// [STM][CMD_GROUP_ID_RF][CMD_STM_ID_RF_LEARNING_MODE_ON_ALARM_OFF]
    /// </summary>
    public sealed class AutostartLearningModeResponseV2 : IProtocolResponse<LearningModeResult>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_RF;
        private const Author.GlobalConf.CMD_STM_ID stm = Author.GlobalConf.CMD_STM_ID.CMD_STM_ID_RF_LEARNING_MODE_ON_ALARM_OFF;
        /// <summary>
        /// Payload length passed to the length check: the size of one CMD_STATUS.
        /// </summary>
        private const Int32 AdditionalDataLength = sizeof(Author.GlobalConf.CMD_STATUS);

        public ProtocolResult<LearningModeResult> FromByteArray(byte[] input)
        {
            ReadOnlySpan<byte> message = new ReadOnlySpan<byte>(input);

            if (message.IsEmpty)
            {
                return ProtocolResult<LearningModeResult>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            if (!message.CheckForDataLengthIglaX(AdditionalDataLength))
            {
                return ProtocolResult<LearningModeResult>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            }

            if (!message.CheckValidIglaXHeader(client, command, group, stm))
            {
                return ProtocolResult<LearningModeResult>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(client, command, group, stm));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            var rawStatus = userData[0];
            // The byte is reinterpreted as CMD_STATUS in place, with no conversion or range check.
            var status = Unsafe.As<Byte, Author.GlobalConf.CMD_STATUS>(ref rawStatus);

            // CMD_STATUS_SUCCESS gives Started, CMD_STATUS_FAILED gives AlreadyRunning, and any
            // other status gives Error. All three come back as a valid result, so a device-side
            // failure shows only in the value, not in the result status.
            var learningResult = status switch
            {
                Author.GlobalConf.CMD_STATUS.CMD_STATUS_SUCCESS => LearningModeResult.Started,
                Author.GlobalConf.CMD_STATUS.CMD_STATUS_FAILED => LearningModeResult.AlreadyRunning,
                _ => LearningModeResult.Error
            };

            return ProtocolResult<LearningModeResult>.ValidResult(ProtocolVersion.v2, learningResult);
        }
    }
}
