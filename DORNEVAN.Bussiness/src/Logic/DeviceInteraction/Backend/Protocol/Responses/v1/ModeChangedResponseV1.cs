/*
 * Parses a hub notice that the work mode changed into a CMD_NRF_ID_MODE_TYPE. The frame must be
 * exactly 4 bytes and carry a header from CLIENT_HUB with HUB_CHANGE_WORK_MODE; the mode is the
 * byte at index 3.
 */
using System;
using Author;
using IglaLib;
using HexLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class ModeChangedResponseV1 : IProtocolResponse<GlobalConf.CMD_NRF_ID_MODE_TYPE>
    {
        /// <summary>
        /// Exact frame size: both shorter and longer buffers are rejected with
        /// ErrorInvalidMessageSize.
        /// </summary>
        private const int MessageSize = 4;
        private const int ModeTypeIndex = 3;
        
        public ProtocolResult<GlobalConf.CMD_NRF_ID_MODE_TYPE> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null array also yields an empty span, so it is reported as ErrorEmptyInput.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<GlobalConf.CMD_NRF_ID_MODE_TYPE>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            // Exact equality here, unlike the minimum-length checks in some other v1 parsers; for
            // example, a 5-byte frame fails.
            if (buffer.Length != MessageSize)
            {
                return ProtocolResult<GlobalConf.CMD_NRF_ID_MODE_TYPE>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB, GlobalConf.COMMAND_CODE_TYPE.HUB_CHANGE_WORK_MODE))
            {
                return ProtocolResult<GlobalConf.CMD_NRF_ID_MODE_TYPE>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader, 
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB,
                        GlobalConf.COMMAND_CODE_TYPE.HUB_CHANGE_WORK_MODE));
            }

            // Index 3 is the last byte of the 4-byte frame; the cast does not check that the value
            // is a defined mode.
            var modeType = (GlobalConf.CMD_NRF_ID_MODE_TYPE) buffer[ModeTypeIndex];
            return ProtocolResult<GlobalConf.CMD_NRF_ID_MODE_TYPE>.ValidResult(ProtocolVersion.v1, modeType);
        }
    }
}
