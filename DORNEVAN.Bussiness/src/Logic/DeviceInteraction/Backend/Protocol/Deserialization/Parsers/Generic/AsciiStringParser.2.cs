/*
 * Decodes an ASCII string from a response payload in one of two layouts, chosen by the constructor
 * flags. When useZeroTerminated is set, the first byte is a character count followed by the text;
 * otherwise the whole span is the text. failureOnEmptyString decides whether an empty result is an
 * error or comes back as string.Empty.
 */
using DORNEVAN.Common;
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Text;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic
{
    internal readonly struct AsciiStringParser(bool useZeroTerminated, bool failureOnEmptyString) : IUserDataProcessor<string>
    {
        public Result<string> Execute(ReadOnlySpan<byte> bytes)
        {
            if (useZeroTerminated)
            {
                if (bytes.Length < 1)
                    return new InvalidOperationException($"Insufficient length [{bytes.Length}] for response");

                // The first byte is the count of ASCII bytes that follow, so 03 41 42 43 gives len
                // 3 and decodes to "ABC"; any bytes after the counted ones are ignored.
                var len = bytes[0];
                if (failureOnEmptyString && len < 1)
                    return new InvalidOperationException("Empty string length from first byte");

                if (len < 1)
                    return string.Empty;

                // The count excludes the prefix byte itself, so a count of 5 needs at least 6
                // bytes in the span.
                if (bytes.Length - 1 < len)
                    return new InvalidOperationException($"Insufficient length [{bytes.Length}] for response");

                return System.Text.Encoding.ASCII.GetString(bytes.Slice(1, len));
            }
            else
            {
                if (failureOnEmptyString && bytes.Length < 1)
                    return new InvalidOperationException($"Insufficient length [{bytes.Length}] for response");

                if (bytes.Length < 1)
                    return string.Empty;

                return System.Text.Encoding.ASCII.GetString(bytes);
            }
        }
    }
}
