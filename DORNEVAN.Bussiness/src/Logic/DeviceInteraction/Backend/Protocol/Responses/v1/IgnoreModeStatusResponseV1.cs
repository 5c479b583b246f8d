/*
 * Parses the reply to the ignore-learning status query into an IgnoreModeStartStatus. The checks
 * run in a fixed order: empty input, minimum length, then the header from CLIENT_TSTM with
 * OLD_STM_IGNORE_LEARNING_STATUS. Each failed check returns an invalid v1 result whose status code
 * names the failed check. If every check passes, byte 5 is cast to the enum.
 */
using System;
using Author;
using IglaLib;
using HexLib;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class IgnoreModeStatusResponseV1 : IProtocolResponse<IgnoreModeStartStatus>
    {
        /// <summary>
        /// Minimum frame length; longer buffers pass and their bytes after index 5 are ignored.
        /// </summary>
        private const int MessageSize = 6;
        private const int ResultTypeIndex = 5;

        public ProtocolResult<IgnoreModeStartStatus> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array also gives an empty span here, so null ends as ErrorEmptyInput
            // instead of throwing.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<IgnoreModeStartStatus>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // This length check must come before the read at index 5: a 5-byte frame is rejected
            // here rather than failing with an index error.
            if (buffer.Length < MessageSize)
            {
                return ProtocolResult<IgnoreModeStartStatus>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM, GlobalConf.COMMAND_CODE_TYPE.OLD_STM_IGNORE_LEARNING_STATUS))
            {
                return ProtocolResult<IgnoreModeStartStatus>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM,
                        GlobalConf.COMMAND_CODE_TYPE.OLD_STM_IGNORE_LEARNING_STATUS));
            }

            // The enum cast does no range check, so any byte value, including one not defined in
            // IgnoreModeStartStatus, comes back as a valid result.
            var data = (IgnoreModeStartStatus) buffer[ResultTypeIndex];
            return ProtocolResult<IgnoreModeStartStatus>.ValidResult(ProtocolVersion.v1, data);
        }
    }
}
