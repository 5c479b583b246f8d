/*
 * Checks the STM reply to a CMD_MID_MANUAL_BOOT command for the BOOT group and TRG id, and reduces
 * its first payload byte to a boolean. The checks run in order: empty input, a length allowing one
 * data byte, then the header. Each failure returns an invalid v2 result.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class JumpToBootloaderResponseV2 : IProtocolResponse<bool>
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_BOOT;   //IglaX command

        private const CMD_GROUP_ID Group = CMD_GROUP_ID.BOOT;

        private const CMD_BOOT_ID Id = CMD_BOOT_ID.TRG;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.STM;

        private const int AdditionalDataLength = 1;

        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX(AdditionalDataLength)) return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            if (!span.CheckValidIglaXHeader(Client, Command, Group, Id)) return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));

            var slicedInput = span.SkipIglaXHeader();
            // Only a byte equal to 1 counts as true; 0, 2 or any other value gives false, and any
            // further bytes are ignored.
            var result = slicedInput[0] == 1;
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
