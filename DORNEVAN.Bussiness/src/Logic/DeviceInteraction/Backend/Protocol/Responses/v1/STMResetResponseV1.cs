/*
 * Parses the reply to the hub reset command. Any non-empty input whose header comes from
 * CLIENT_HUB with HUB_RESET is accepted as a valid EmptyResult; no other byte is read.
 */
using System;
using Author;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class STMResetResponseV1 : IProtocolResponse<EmptyResult>
    {
        public ProtocolResult<EmptyResult> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null array also makes an empty span, so it ends here as ErrorEmptyInput.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<EmptyResult>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            if (!buffer.CheckValidIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB, GlobalConf.COMMAND_CODE_TYPE.HUB_RESET))
            {
                return ProtocolResult<EmptyResult>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(GlobalConf.CLIENT_CODE_TYPE.CLIENT_HUB,
                        GlobalConf.COMMAND_CODE_TYPE.HUB_RESET));
            }

            // The frame length is never checked here.
            return ProtocolResult<EmptyResult>.ValidResult(ProtocolVersion.v1, new EmptyResult());
        }
    }
}
