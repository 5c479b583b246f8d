/*
 * Parses the reply to the switch-to-bootloader command. Any non-empty input with a valid header
 * from CLIENT_TSTM and STM_SWITCH_TO_BOOTLOADER gives a valid true result.
 */
using System;
using Author;
using IglaLib;
using HexLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class JumpToBootloaderResponseV1 : IProtocolResponse<bool>
    {
        public ProtocolResult<bool> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // Null or empty input returns ErrorEmptyInput; there is no separate length check after
            // this one.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }

            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM, GlobalConf.COMMAND_CODE_TYPE.STM_SWITCH_TO_BOOTLOADER))
            {
                return ProtocolResult<bool>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_TSTM,
                        GlobalConf.COMMAND_CODE_TYPE.STM_SWITCH_TO_BOOTLOADER));
            }

            // No payload byte is read, so a valid result is always true and failures show only as
            // invalid results.
            return ProtocolResult<bool>.ValidResult(ProtocolVersion.v1, true);
        }
    }
}
