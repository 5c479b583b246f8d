/*
 * Parses an NRF system-state reply into two flags: whether the device is in bootloader mode and
 * whether it can update firmware. It requires a non-empty message of at least five bytes with the
 * NRF sys-state header. Each of bytes 3 and 4 then counts as true only when it equals 0x01.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class GetStateResponseV1 : IProtocolResponse<GetStateResult>
    {
        private const byte MessageSize = 5;
        
        private const byte BootloaderModeIndex = 3;
        private const byte CanUpdateFirmwareIndex = 4;

        private const byte SuccessValue = 0x01;
        
        public ProtocolResult<GetStateResult> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<GetStateResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // This is a minimum, not an exact size, so longer replies pass and bytes after index 4
            // are ignored.
            if (span.Length < MessageSize)
            {
                return
                    ProtocolResult<GetStateResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                COMMAND_CODE_TYPE.CMD_CODE_SYSSTATE,
                false))
            {
                return
                    ProtocolResult<GetStateResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            COMMAND_CODE_TYPE.CMD_CODE_SYSSTATE,
                            false));
            }

            // Each flag is true only for exactly 0x01, and any other value reads as false. For
            // example, bytes 3 and 4 of 0x01 and 0x02 give bootloader true and update false.
            var bootId = span[BootloaderModeIndex] == SuccessValue;
            var canUpdateFw = span[CanUpdateFirmwareIndex] == SuccessValue;
            return ProtocolResult<GetStateResult>.ValidResult(ProtocolVersion.v1, new GetStateResult(bootId, canUpdateFw));
        }
    }
}
