/*
 * Reads the protocol version confirmed by the device from the first four bytes as two big-endian
 * unsigned 16-bit numbers, major then minor. For example, 00 01 00 02 gives major 1 and minor 2;
 * bytes after the fourth are ignored.
 */
using DORNEVAN.Common;
using IglaLib;
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct SetProtocolParser10 : IUserDataProcessor<NumericVersion>
    {
        public Result<NumericVersion> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < 4)
                return new InvalidOperationException("Insufficient length for input data to parser as SetProtocol response");

            var major = BinaryPrimitives.ReadUInt16BigEndian(bytes[..2]);
            var minor = BinaryPrimitives.ReadUInt16BigEndian(bytes[2..4]);

            return new NumericVersion(major, minor);
        }
    }
}
