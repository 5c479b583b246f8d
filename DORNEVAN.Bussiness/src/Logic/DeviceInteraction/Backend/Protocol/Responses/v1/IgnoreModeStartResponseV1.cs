/*
 * Parses the reply to starting ignore mode into a status and a timeout byte. It first requires at
 * least six bytes and an NRF event-set header. It then demands exactly seven bytes, so both the
 * status at index 5 and the timeout at index 6 are present. Each failure yields an invalid
 * ProtocolResult, and success wraps both values in an IgnoreModeStartResult.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class IgnoreModeStartResponseV1 : IProtocolResponse<IgnoreModeStartResult<IgnoreModeStartStatus>>
    {
        /// <summary>
        /// Serves only as the lower bound checked before the header; a six-byte reply passes that
        /// check but is rejected later.
        /// </summary>
        private const byte MessageSize = 6;
        private const byte MessageSizeWithTimeout = 7;
        
        private const byte ResultTypeIndex = 5;
        private const byte TimeoutDataIndex = 6;
        
        public ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // Short messages fail here with ErrorInvalidMessageSize, before the header is
            // inspected.
            if (span.Length < MessageSize)
            {
                return
                    ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>>.InvalidResult(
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
                    ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                            false));
            }
            
            // The length is checked again after the header. Six or eight bytes give
            // ErrorInvalidData rather than a size error, so a reply with the right header but no
            // timeout byte is rejected.
            if (span.Length != MessageSizeWithTimeout)
            {
                return
                    ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidData,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_EVENTSET,
                            false));
            }
            
            // An unchecked cast, so an undefined status byte still produces a result holding that
            // number.
            var result = (IgnoreModeStartStatus)span[ResultTypeIndex];
            // The timeout is passed on as the raw byte, without any conversion.
            var resultdata = span[TimeoutDataIndex];
            
            var response = new IgnoreModeStartResult<IgnoreModeStartStatus>(result, resultdata);
            return ProtocolResult<IgnoreModeStartResult<IgnoreModeStartStatus>>.ValidResult(
                ProtocolVersion.v1,
                response);
        }
    }
}
