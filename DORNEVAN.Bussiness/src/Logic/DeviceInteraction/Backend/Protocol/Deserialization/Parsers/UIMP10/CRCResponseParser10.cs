/*
 * Checks a CRC response whose first four bytes hold two big-endian 16-bit values, the echoed
 * argument and the computed data CRC, and succeeds only when they are equal.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on CRC command;
/// valid only for protocol version `1.0`+
/// </summary>
internal readonly struct CRCResponseParser10
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 4)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for CRC response; awaiting [{4}]");
        }

        // Example: {0x12,0x34,0x12,0x34} reads 4660 twice and passes, while {0x12,0x34,0x12,0x35}
        // fails with actual 4661, awaiting 4660.
        var crcArg = BinaryPrimitives.ReadUInt16BigEndian(
            bytes.Slice(start: 0, length: sizeof(ushort)));

        var crcData = BinaryPrimitives.ReadUInt16BigEndian(
            bytes.Slice(start: sizeof(ushort), length: sizeof(ushort)));

        if (crcData != crcArg)
        {
            return new InvalidOperationException(
                $"CRC codes are different: actual [{crcData}]; awaiting [{crcArg}]");
        }

        return Result.Ok();
    }
}
