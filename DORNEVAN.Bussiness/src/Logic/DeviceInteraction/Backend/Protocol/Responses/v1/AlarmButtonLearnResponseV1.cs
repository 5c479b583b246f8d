/*
 * Parses the reply to an alarm button learning request. It checks that the bytes are non-empty, at
 * least six long and carry the NRF event-set header, then reports success only when the status
 * byte at index 5 equals SuccessfullyDone. Each failure returns an invalid ProtocolResult with a
 * status code and a description instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using Author.GlobalConf;

using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class AlarmButtonLearnResponseV1 : IProtocolResponse<bool>
    {
        private const byte MessageSize = 6;
        private const byte ResultTypeIndex = 5;

        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            // A null array also lands here, because a ReadOnlySpan built from a null array is
            // empty.
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // This is only a lower bound, so replies longer than six bytes pass and their extra
            // bytes are ignored.
            if (span.Length < MessageSize)
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                false))
            {
                return
                    ProtocolResult<bool>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                            false));
            }

            var resultRaw = span[ResultTypeIndex];
            // Reinterprets the raw byte as the enum with no range check, so an undefined byte
            // value compares unequal below and yields false.
            AlarmButtonLearnStatus result = Unsafe.As<byte, AlarmButtonLearnStatus>(ref resultRaw);

            var success = result == AlarmButtonLearnStatus.SuccessfullyDone;

            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, success);
        }
    }
}
