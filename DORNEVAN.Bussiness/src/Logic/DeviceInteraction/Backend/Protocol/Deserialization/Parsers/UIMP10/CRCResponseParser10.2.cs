/*
 * Checks a CRC reply made of two big-endian 16-bit values: the first is the expected code and the
 * second is the actual one. Any mismatch fails the Result, and both values go into the message.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct CRCResponseParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            // Four bytes are needed, which is exactly two ushort values; for example 12 34 12 34
            // passes and 12 34 12 35 fails.
            if (bytes.Length < sizeof(uint))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for CRC response; awaiting [{sizeof(uint)}]");

            var shouldBe = BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(0, sizeof(ushort)));
            var actual = BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(sizeof(ushort), sizeof(ushort)));

            if (shouldBe != actual)
                return new InvalidOperationException($"CRC codes are different: actual [{actual}]; awaiting [{shouldBe}]");

            return Result.Ok();
        }
    }
}
