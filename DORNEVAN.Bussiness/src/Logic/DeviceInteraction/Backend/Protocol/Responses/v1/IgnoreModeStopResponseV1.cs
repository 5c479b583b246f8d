/*
 * Parses the reply to stopping ignore-learning mode. It uses the same checks as the status parser:
 * a non-empty input, at least 6 bytes, and a header from CLIENT_TSTM with
 * OLD_STM_IGNORE_LEARNING_STATUS. It then casts byte 5 to IgnoreModeStartStatus. A failed check
 * returns an invalid v1 result with the matching status code.
 */
using System;
using Author;
using IglaLib;
using HexLib;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class IgnoreModeStopResponseV1 : IProtocolResponse<IgnoreModeStartStatus>
    {
        private const int MessageSize = 6;
        private const int ResultTypeIndex = 5;

        public ProtocolResult<IgnoreModeStartStatus> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // Because new ReadOnlySpan<byte>(null) is empty, a null input also takes this branch.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<IgnoreModeStartStatus>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // The check is "at least 6": for example, an 8-byte frame passes and bytes 6 and 7 are
            // never read.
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

            // A plain enum cast, so undefined byte values are passed through as a valid result
            // without error.
            var data = (IgnoreModeStartStatus) buffer[ResultTypeIndex];
            return ProtocolResult<IgnoreModeStartStatus>.ValidResult(ProtocolVersion.v1, data);
        }
    }
}
