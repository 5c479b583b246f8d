/*
 * Parses the protocol v2 CMD_CODE_ANSWER to CMD_STM_ID_RF_SOS_BTN_LEARN into a Boolean.
 * FromByteArray rejects empty input, a failed length check for one CMD_STATUS, and a header that
 * does not match the main client, RF group and this id. Each rejection carries its own status
 * code. Otherwise it reads the first payload byte as a status and returns true only for
 * CMD_STATUS_SUCCESS.
 */
using System;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class AlarmButtonLearnResponseV2 : IProtocolResponse<Boolean>
    {
        private const Author.GlobalConf.CLIENT_CODE_TYPE Client = Author.GlobalConf.CLIENT_CODE_TYPE.CLIENT_CODE_MAIN;
        private const Author.GlobalConf.COMMAND_CODE_TYPE Command = Author.GlobalConf.COMMAND_CODE_TYPE.CMD_CODE_ANSWER;
        private const Author.GlobalConf.CMD_GROUP_ID Group = Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_RF;
        private const Author.GlobalConf.CMD_STM_ID Id = Author.GlobalConf.CMD_STM_ID.CMD_STM_ID_RF_SOS_BTN_LEARN;
        /// <summary>
        /// Payload size given to the length check: the size of one CMD_STATUS value.
        /// </summary>
        private const Int32 AdditionalDataLength = sizeof(Author.GlobalConf.CMD_STATUS);

        private const Author.GlobalConf.CMD_STATUS SuccessStatus = Author.GlobalConf.CMD_STATUS.CMD_STATUS_SUCCESS;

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

            // Checked before the header and before the payload is indexed, so a short frame
            // reports ErrorInvalidMessageSize rather than a header error.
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

            var rawStatus = userData[0];
            // Reinterprets the status byte as CMD_STATUS without validation. Any value other than
            // SuccessStatus makes the Boolean false, while the result itself is still reported as
            // valid.
            var status = Unsafe.As<Byte, Author.GlobalConf.CMD_STATUS>(ref rawStatus);
            var isSuccess = status == SuccessStatus;

            return ProtocolResult<Boolean>.ValidResult(ProtocolVersion.v2, isSuccess);
        }
    }
}
