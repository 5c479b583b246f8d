/*
 * Parses an NRF firmware version reply: a type byte that must equal the FW_VERSION given to the
 * constructor, followed by either two big-endian 16-bit numbers or two single-byte numbers.
 */
using DORNEVAN.Common;
using IglaLib;
using System;
using System.Buffers.Binary;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct NRFVersionParser10(Author.GlobalConf.FW_VERSION fwVersion) : IUserDataProcessor<FirmwareNumericVersion>
    {
        public Result<FirmwareNumericVersion> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < 3)
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for NRF version response; mininal length [3]");

            var firmwareVersion = (Author.GlobalConf.FW_VERSION)bytes[0];
            // The type byte is dropped, so the checks below see only the version bytes.
            bytes = bytes.Slice(1);

            if (fwVersion != firmwareVersion)
                return new InvalidOperationException($"Invalid FW version type [{firmwareVersion}]; awaiting [{fwVersion}]");

            // Exactly four bytes left selects the 16-bit form, so 00 02 00 0A gives major 2 and
            // minor 10. Any other remaining length, which the earlier check makes at least two,
            // uses bytes 0 and 1, so 02 0A gives the same version. Patch is always 0.
            if (bytes.Length == 4)
            {
                var (major, minor) = (BinaryPrimitives.ReadInt16BigEndian(bytes.Slice(0, sizeof(ushort))), BinaryPrimitives.ReadInt16BigEndian(bytes.Slice(sizeof(ushort), sizeof(ushort))));
                return new FirmwareNumericVersion(major, minor, 0);
            }

            return new FirmwareNumericVersion(bytes[0], bytes[1], 0);

        }
    }
}
