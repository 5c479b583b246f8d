/*
 * Builds and parses parameter get and set messages. Serialize writes a six-byte request header
 * followed by any payload, and the four public serializer overloads only choose get or set and
 * pass either an empty or the given payload. Responses have a seven-byte header.
 * IsValidGetParamHeader and IsValidSetParamHeader check the length, client and command.
 * DeserializeNoCheck checks nothing itself and splits out the parameter id, the data and access
 * types, and the payload.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using Author.GlobalConf;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Protocol.v2
{
    public static class GetSetParamV2
    {
        public const int RequestHeader = 6;
        public const int ResponseHeader = 7;

        public static bool Serialize(PHY_IFACE_TYPE iface, SERVER_CODE_TYPE dest, PARAM_ID_TYPE id, bool isGetParam, ReadOnlySpan<byte> inputData, Span<byte> span)
        {
            var sendData = !inputData.IsEmpty;
            // A set with a 3-byte payload needs 9 bytes, while an empty payload, as every get
            // sends, needs only the 6 header bytes.
            var serializedLength = RequestHeader + (sendData ? inputData.Length : 0);

            var valid = span.Length >= serializedLength;
            // Returning false before any write leaves a too-short destination unchanged.
            if (!valid)
                return false;

            var command = isGetParam
                ? (byte)COMMAND_CODE_TYPE.D49
                : (byte)COMMAND_CODE_TYPE.D48;

            span[0] = iface.PackInterfaceAndClientToByte(CLIENT_CODE_TYPE.D3);
            span[1] = (byte)dest;
            span[2] = command;
            span[3] = 0;
            // The id is written little-endian: 0x1234 puts 0x34 in byte 4 and 0x12 in byte 5.
            span[4] = (byte)id;
            span[5] = (byte)((ushort)id >> 8);
            if (sendData)
            {
                var spanSlice = span;
                // The payload goes right after the header, and the length check above guarantees
                // the slice is large enough.
                inputData.CopyTo(spanSlice.Slice(RequestHeader, spanSlice.Length - RequestHeader));
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SerializeGetParam(PHY_IFACE_TYPE iface, SERVER_CODE_TYPE dest, PARAM_ID_TYPE id, Span<byte> span)
        {
            return Serialize(iface, dest, id, true, ReadOnlySpan<byte>.Empty, span);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SerializeGetParam(PHY_IFACE_TYPE iface, SERVER_CODE_TYPE dest, PARAM_ID_TYPE id, Memory<byte> memory)
        {
            return Serialize(iface, dest, id, true, ReadOnlySpan<byte>.Empty, memory.Span);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SerializeSetParam(PHY_IFACE_TYPE iface, SERVER_CODE_TYPE dest, PARAM_ID_TYPE id, ReadOnlySpan<byte> inputData, Span<byte> span)
        {
            return Serialize(iface, dest, id, false, inputData, span);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SerializeSetParam(PHY_IFACE_TYPE iface, SERVER_CODE_TYPE dest, PARAM_ID_TYPE id, ReadOnlySpan<byte> inputData, Memory<byte> memory)
        {
            return Serialize(iface, dest, id, false, inputData, memory.Span);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GetSetParamResult DeserializeNoCheck(ReadOnlyMemory<byte> memory)
        {
            return DeserializeNoCheck(memory.Span);
        }

        public static GetSetParamResult DeserializeNoCheck(ReadOnlySpan<byte> span)
        {
            // Indexing byte 6 throws IndexOutOfRangeException for replies shorter than seven
            // bytes, which a prior header check rules out. The id is read back little-endian from
            // bytes 4 and 5.
            var parameterId = (PARAM_ID_TYPE)(span[4] + (span[5] << 8));
            var dataType = (PARAM_DATA_TYPE)(span[6] & 0xF);
            // Byte 6 packs two fields: 0x23 gives data type 3 from the low nibble and access type
            // 2 from the high nibble.
            var accessType = (PARAM_ACCESS_TYPE)(span[6] >> 4);

            var subData = Array.Empty<byte>();
            // A reply of exactly seven bytes yields an empty payload, and for a longer reply the
            // remaining bytes are copied into a new array.
            if (span.Length > ResponseHeader)
            {
                subData = span.Slice(ResponseHeader, span.Length - ResponseHeader).ToArray();
            }

            return new GetSetParamResult(parameterId, dataType, accessType, subData);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsValidGetParamHeader(CLIENT_CODE_TYPE client, ReadOnlySpan<byte> data)
        {
            // The length test comes first, so the && short-circuit stops short spans before bytes
            // 0 to 2 are indexed.
            return IsValidSpanBuffer(data) && IsValidGetParam(data, client);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsValidSetParamHeader(CLIENT_CODE_TYPE client, ReadOnlySpan<byte> data)
        {
            return IsValidSpanBuffer(data) && IsValidSetParam(data, client);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidSpanBuffer(ReadOnlySpan<byte> span)
        {
            return span.Length >= ResponseHeader;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidGetParam(ReadOnlySpan<byte> span, CLIENT_CODE_TYPE client)
        {
            return IsValidGetSetParam(span, client, true);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidSetParam(ReadOnlySpan<byte> span, CLIENT_CODE_TYPE client)
        {
            return IsValidGetSetParam(span, client, false);
        }

        // client, destination, command
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidGetSetParam(ReadOnlySpan<byte> span, CLIENT_CODE_TYPE client, bool isGetParam)
        {
            // Byte 0 must unpack to the caller's client code and byte 1 must unpack to 3. Byte 2
            // must hold the response command, D177 for get or D176 for set, rather than the D49
            // and D48 codes used in requests.
            var clientAndServer = span[0].UnpackServerOrClientByteFromByte();
            var serverAndClient = span[1].UnpackServerOrClientByteFromByte();

            var command = isGetParam ? COMMAND_ID_TYPE.D177 : COMMAND_ID_TYPE.D176;
            var allDestinations = 3 == serverAndClient;
            var valid =
                (byte)client == clientAndServer &&
                allDestinations &&
                span[2] == (byte)command;

            return valid;
        }
    }
}
