/*
 * Generic validator for state-query replies. The client, group and enum id given at construction,
 * together with the fixed CMD_MID_MANUAL_ASK_STATE command, form the expected header.
 * FromByteArray rejects empty input, a failed length check or a wrong header, and otherwise
 * returns a copy of every byte after the header. Typed readers such as GetNrfStateResponseV2 build
 * on it and interpret the payload.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    public sealed class GetStateResponseV2<TId> :
        IProtocolResponse<byte[]>
        where TId : struct, Enum
    {
        private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_MID_MANUAL_ASK_STATE;   //IglaX command

        private readonly CLIENT_CODE_TYPE client;

        private readonly CMD_GROUP_ID group;

        private readonly TId id;

        public GetStateResponseV2(CLIENT_CODE_TYPE client, CMD_GROUP_ID group, TId id)
        {
            this.client = client;
            this.group = group;
            this.id = id;
        }

        public ProtocolResult<byte[]> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty) return ProtocolResult<byte[]>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorEmptyInput, span.MakeErrorDescriptionForEmptyMessage());
            if (!span.CheckForDataLengthIglaX()) return ProtocolResult<byte[]>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidMessageSize, span.MakeErrorForDataLengthIglaX());
            if (!span.CheckValidIglaXHeader(client, Command, group, id)) return ProtocolResult<byte[]>.InvalidResult(ProtocolVersion.v2, ProtocolStatusCode.ErrorInvalidHeader, span.MakeErrorDescriptionForIglaXHeader(client, Command, group, id));

            // The length check here gets no extra data length, unlike the fixed-payload readers,
            // so callers check the payload length themselves.
            var bytesAsSpan = span.SkipIglaXHeader();
            return ProtocolResult<byte[]>.ValidResult(ProtocolVersion.v2, bytesAsSpan.ToArray());
        }
    }
}
