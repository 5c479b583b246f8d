/*
 * Parses the STM reply to a set-state command for the NRF group and the NRF_MODE id. After
 * checking for empty input, for a length allowing one data byte and for the expected header, it
 * reads a CMD_STATUS from the first payload byte and an optional integer from the second. Its
 * header uses CMD_MID_MANUAL_SET_STATE, like IgnoreModeStopResponseV2, while
 * IgnoreModeStatusResponseV2 uses CMD_MID_MANUAL_ASK_STATE.
 */
using System;
using static System.Runtime.CompilerServices.Unsafe;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class IgnoreModeStartResponseV2 : IProtocolResponse<IgnoreModeStartResult<CMD_STATUS>>
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_SET_STATE;   //IglaX command

        private const CMD_GROUP_ID Group = CMD_GROUP_ID.NRF;

        private const CMD_STM_ID Id = CMD_STM_ID.NRF_MODE;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.STM;

        /// <summary>
        /// Only the status byte is counted in the length check; the second byte is not required.
        /// </summary>
        private const int AdditionalDataLength = 1;

        public ProtocolResult<IgnoreModeStartResult<CMD_STATUS>> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<IgnoreModeStartResult<CMD_STATUS>>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX(AdditionalDataLength)) return ProtocolResult<IgnoreModeStartResult<CMD_STATUS>>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            if (!span.CheckValidIglaXHeader(Client, Command, Group, Id)) return ProtocolResult<IgnoreModeStartResult<CMD_STATUS>>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));

            var bytesAsSpan = span.SkipIglaXHeader();

            var firstValue = bytesAsSpan[0];
            var result1 = As<byte, CMD_STATUS>(ref firstValue);

            // The second byte is optional: the payload [s, 5] gives 5, while a one-byte payload
            // [s] leaves 0.
            var result2 = 0;
            if (bytesAsSpan.Length > 1)
            {
                result2 = bytesAsSpan[1];
            }

            var result = new IgnoreModeStartResult<CMD_STATUS>(result1, result2);
            return ProtocolResult<IgnoreModeStartResult<CMD_STATUS>>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
