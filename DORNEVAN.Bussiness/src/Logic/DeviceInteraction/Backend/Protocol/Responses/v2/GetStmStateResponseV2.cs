/*
 * Reads the STM boot trigger state and reports whether it equals TRG_BUTTON. FromByteArray checks
 * for empty input, for a length that allows one data byte past the header, and for a header made
 * of the STM client, CMD_MID_MANUAL_ASK_STATE, the BOOT group and the TRG id. It then reads the
 * first byte after the header.
 */
using System;
using static System.Runtime.CompilerServices.Unsafe;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetStmStateResponseV2 : IProtocolResponse<GetStateResult>
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_ASK_STATE;   //IglaX command

        private const CMD_GROUP_ID Group = CMD_GROUP_ID.BOOT;

        private const CMD_BOOT_ID Id = CMD_BOOT_ID.TRG;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.STM;

        /// <summary>
        /// One data byte, the trigger value, is expected after the header; this value is passed to
        /// both the length check and its error message.
        /// </summary>
        private const int AdditionalDataLength = 1;

        public ProtocolResult<GetStateResult> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<GetStateResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX(AdditionalDataLength)) return ProtocolResult<GetStateResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            if (!span.CheckValidIglaXHeader(Client, Command, Group, Id)) return ProtocolResult<GetStateResult>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));

            var bytesAsSpan = span.SkipIglaXHeader();
            var sourceValue = bytesAsSpan[0];
            var trg = As<byte, TRG>(ref sourceValue);
            // Any trigger value other than TRG_BUTTON yields false, and the second constructor
            // argument is always true here.
            var result = new GetStateResult(trg == TRG.TRG_BUTTON, true);
            return ProtocolResult<GetStateResult>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
