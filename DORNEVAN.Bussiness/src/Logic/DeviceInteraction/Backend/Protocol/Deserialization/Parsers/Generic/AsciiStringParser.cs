/*
 * Decodes an ASCII string from a response in one of two layouts picked at construction:
 * length-prefixed, where byte 0 gives the character count, or the whole span taken as text. A
 * second flag decides whether an empty result is an error or string.Empty. Failures are returned
 * as exceptions inside Result, not thrown.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

internal readonly struct AsciiStringParser
    : IUserDataProcessor<string>
{
    /// <summary>
    /// When true, bytes[0] is the payload length (0 to 255) and the text starts at index 1.
    /// </summary>
    private readonly bool useZeroTerminated;
    private readonly bool failureOnEmptyString;

    public AsciiStringParser(
        bool useZeroTerminated,
        bool failureOnEmptyString)
    {
        this.useZeroTerminated = useZeroTerminated;
        this.failureOnEmptyString = failureOnEmptyString;
    }

    public Result<string> Execute(ReadOnlySpan<byte> bytes)
    {
        if (this.useZeroTerminated)
        {
            if (bytes.Length < 1)
            {
                return new InvalidOperationException(
                    $"Insufficient length [{bytes.Length}] for response");
            }

            // Example: {3, 'A', 'B', 'C', 0} gives length 3, passes the 4 >= 3 check and decodes
            // "ABC"; the trailing byte is ignored.
            int receivedStringLength = bytes[0];
            if (this.failureOnEmptyString && receivedStringLength < 1)
            {
                return new InvalidOperationException(
                    "Empty string length from first byte");
            }

            if (receivedStringLength < 1)
            {
                return string.Empty;
            }

            // One byte is subtracted for the prefix itself, since the length counts only payload
            // bytes.
            if (bytes.Length - 1 < receivedStringLength)
            {
                return new InvalidOperationException(
                    $"Insufficient length [{bytes.Length}] for declared string length [{receivedStringLength}]");
            }

            return Encoding.ASCII.GetString(
                bytes.Slice(start: 1, length: receivedStringLength));
        }

        // In raw mode an empty span fails only when the flag is set; otherwise it falls through to
        // string.Empty below.
        if (this.failureOnEmptyString && bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for response");
        }

        // handle empty string return case
        if (bytes.Length < 1)
        {
            return string.Empty;
        }

        // handle raw bytes as string
        return Encoding.ASCII.GetString(bytes);
    }
}
