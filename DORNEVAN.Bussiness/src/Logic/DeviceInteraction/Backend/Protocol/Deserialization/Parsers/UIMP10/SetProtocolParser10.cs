/*
 * Reads the protocol version reported back by a set-protocol response into a NumericVersion. Major
 * and minor are the first four bytes, read as big-endian 16-bit values; trailing bytes are
 * ignored.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on set protocol command;
/// valid only for protocol version `1.0`+
/// </summary>
internal readonly struct SetProtocolParser10
    : IUserDataProcessor<NumericVersion>
{
    public Result<NumericVersion> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 4)
        {
            return new InvalidOperationException(
                "Insufficient length for input data to parser as SetProtocol response");
        }

        // Example: {0x00,0x02,0x00,0x01} gives major 2 and minor 1.
        var major = BinaryPrimitives.ReadUInt16BigEndian(
            bytes.Slice(start: 0, length: sizeof(ushort)));

        var minor = BinaryPrimitives.ReadUInt16BigEndian(
            bytes.Slice(sizeof(ushort), length: sizeof(ushort)));

        return new NumericVersion(major, minor);
    }
}
