/*
 * Checks the reply to a full reset. Only a non-empty message with an STM full-reset header is
 * required, and success carries an EmptyResult because nothing from the reply is read.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class FullResetResponseV1 : IProtocolResponse<EmptyResult>
    {
        public ProtocolResult<EmptyResult> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<EmptyResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // No length check comes first, so the header check alone decides validity, and bytes
            // after the header are never read.
            if (!span.CheckValidIglaHeader(
                CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                COMMAND_CODE_TYPE.CMD_CODE_FULLRESET,
                false))
            {
                return
                    ProtocolResult<EmptyResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_STM,
                            COMMAND_CODE_TYPE.CMD_CODE_FULLRESET,
                            false));
            }

            return ProtocolResult<EmptyResult>.ValidResult(ProtocolVersion.v1, new EmptyResult());
        }
    }
}
