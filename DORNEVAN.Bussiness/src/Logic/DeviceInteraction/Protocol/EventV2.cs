using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Protocol
{
    /// <summary>
    /// Recognises event replies, which are told apart from other replies only by the byte at index
    /// 2.
    /// </summary>
    public static class EventV2
    {
        public const int ResponseHeader = 6;

        private const byte EventCode = 53;

        /// <summary>
        /// Returns false only when the reply is shorter than the header. Payload bytes are copied
        /// only when the reply is longer than the header, and the destination must hold at
        /// least the whole payload, or CopyTo throws.
        /// </summary>
        public static bool Deserialize(ReadOnlySpan<byte> span, Span<byte> data)
        {
            var valid = span.Length >= ResponseHeader;
            if (!valid)
                return false;

            var hasSomeData = span.Length > ResponseHeader;
            if (hasSomeData)
                span.Slice(ResponseHeader).CopyTo(data);

            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsValidHeader(ReadOnlySpan<byte> data)
        {
            // The length check runs first so that reading index 2 can never go out of range.
            return IsValidSpanBuffer(data) && IsValidCodeEvent(data);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidSpanBuffer(ReadOnlySpan<byte> span)
        {
            return span.Length >= ResponseHeader;
        }

        // code, event
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsValidCodeEvent(ReadOnlySpan<byte> span)
        {
            return span[2] == EventCode;
        }
    }
}
