/*
 * Parses the STM reply to a CMD_MID_MANUAL_SET_STATE command for the NRF group and the NRF_MODE
 * id, and returns its status byte. The expected header is the same as IgnoreModeStartResponseV2's,
 * but only the first payload byte is read, as a CMD_STATUS, and anything after it is ignored.
 * Empty input, a short message or a different header yields an invalid v2 result with the matching
 * status code.
 */
using System;
using static System.Runtime.CompilerServices.Unsafe;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class IgnoreModeStopResponseV2 : IProtocolResponse<CMD_STATUS>
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_SET_STATE;   //IglaX command

        private const CMD_GROUP_ID Group = CMD_GROUP_ID.NRF;

        private const CMD_STM_ID Id = CMD_STM_ID.NRF_MODE;

        private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.STM;

        private const int AdditionalDataLength = 1;

        public ProtocolResult<CMD_STATUS> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<CMD_STATUS>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX(AdditionalDataLength)) return ProtocolResult<CMD_STATUS>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX(AdditionalDataLength));
            if (!span.CheckValidIglaXHeader(Client, Command, Group, Id)) return ProtocolResult<CMD_STATUS>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));

            var bytesAsSpan = span.SkipIglaXHeader();
            // Index 0 is read with no bounds check of its own; the length check above is given
            // AdditionalDataLength for this byte.
            var sourceValue = bytesAsSpan[0];
            var result = As<byte, CMD_STATUS>(ref sourceValue);
            return ProtocolResult<CMD_STATUS>.ValidResult(ProtocolVersion.v2, result);
        }
    }
}
