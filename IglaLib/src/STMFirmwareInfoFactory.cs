/*
 * Reads a firmware description block from an Intel HEX image and returns a parser for that block's
 * revision, holding the decoded fields. For plain images, the image is turned into address-indexed
 * binaries and the block is sliced out at a fixed flash address. For encrypted images, the block
 * comes from the parser's metainformation data instead. In every path the revision is read first,
 * then ParserForRevision creates a fresh parser for it, the byte count is checked against that
 * parser's DataSize, and only then is ParseData run. FromData applies the same steps to a raw byte
 * array but turns any failure into null.
 */
using HexLib;
using HexLib.Binary;
using System;

namespace IglaLib
{
    public static class STMFirmwareInfoFactory
    {
        const uint InfoAddressForClassicDevices = 0x08003500;
        const uint InfoAddressForTypeMDevices = 0x08006800;
        const uint StartAddressForMDevices = 0x08005800;

        const byte MaxSupportedRevision = 3;

        public static STMInfoParser ParseOriginalFile(IntelHexParser parser, uint? address = null)
        {
            if (!parser.Valid || parser.IsEncriptedFirmware) throw new ArgumentException("Input file is not valid HEX file (or encrypted)");
            IntelHexBinaries binaries = IntelHexBinaries.FromIntelHexParser(parser);
            if (binaries == null) throw new ArgumentException("Can't convert HEX to binaries");

            // Example: with address null and a start address of 0x08000000, the block is read at
            // 0x08003500. Only a start address of exactly 0x08005800 selects 0x08006800.
            uint infoFileAddress = address ?? (binaries.StartAddress == StartAddressForMDevices ? InfoAddressForTypeMDevices : InfoAddressForClassicDevices);
            byte revision = HeaderParser.ParseDescription(MaxSupportedRevision, infoFileAddress, binaries);
            STMInfoParser parserRev = ParserForRevision(revision);
            // The slice length comes from the chosen parser, so the revision must be known before
            // any data is copied. If GetBinarySlice reports failure, this throws.
            if (!binaries.GetBinarySlice(infoFileAddress, parserRev.DataSize, out byte[] availableData)) throw new ArgumentException("Can't get description structure data");
            parserRev.ParseData(availableData);
            return parserRev;
        }

        public static STMInfoParser ParseEncryptedFile(IntelHexParser parser)
        {
            if (!parser.IsEncriptedFirmware) throw new ArgumentException("Firmware file is not encrypted");
            byte[] availableData = parser.GetMetainformationData();
            byte revision = HeaderParser.ParseHeader(MaxSupportedRevision, availableData);
            STMInfoParser parserRev = ParserForRevision(revision);
            // Encrypted metadata must match the revision's size exactly, for example 50 bytes for
            // revision 2 and 83 for revision 3.
            if (availableData.Length != parserRev.DataSize) throw new ArgumentException($"Invalid structure data size ({availableData.Length.ToString()} instead of {parserRev.DataSize.ToString()})");
            parserRev.ParseData(availableData);
            return parserRev;
        }

        public static STMInfoParser ParseSelective(IntelHexParser parser)
        {
            return parser.IsEncriptedFirmware ? ParseEncryptedFile(parser) : ParseOriginalFile(parser);
        }

        /// <summary>
        /// The address is used only for unencrypted images; the encrypted path ignores it.
        /// </summary>
        public static STMInfoParser ParseSelective(IntelHexParser parser, uint address)
        {
            return parser.IsEncriptedFirmware ? ParseEncryptedFile(parser) : ParseOriginalFile(parser, address);
        }

        public static STMFirmwareInfo FromData(byte[] data)
        {
            // Every exception, including an unsupported revision or a size mismatch, is swallowed
            // and reported as null.
            try
            {
                byte revision = HeaderParser.ParseHeader(MaxSupportedRevision, data);
                STMInfoParser parserRev = ParserForRevision(revision);
                if (data.Length != parserRev.DataSize) throw new ArgumentException($"Invalid structure data size ({data.Length.ToString()} instead of {parserRev.DataSize.ToString()})");
                parserRev.ParseData(data);
                return parserRev.Info;
            }
            catch
            {
                return null;
            }
        }

        private static STMInfoParser ParserForRevision(byte revision)
        {
            // Each call creates a new parser, so parsed state is never shared between calls.
            // Revisions above 3 throw, matching MaxSupportedRevision.
            switch (revision)
            {
                case 0: return new STMinfoParserRev0();
                case 1: return new STMinfoParserRev1();
                case 2: return new STMinfoParserRev2();
                case 3: return new STMinfoParserRev3();
                default: throw new ArgumentException($"Parser not implemented for revision: {revision.ToString()}");
            }
        }
    }
}
