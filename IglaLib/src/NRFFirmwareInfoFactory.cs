/*
 * Finds the description structure in an nRF firmware hex image, picks the parser for its revision
 * and fills it from the public and private sections. Both entry points turn the hex into binaries,
 * settle on one fixed pair of section addresses, and read the revision from the first byte of the
 * public section. They then cut each section at the sizes the chosen parser reports.
 * ParseOriginalFile picks the layout by probing which public address holds data, while
 * ParseOriginalFileWithBootloader picks it from the extended linear address records. The
 * bootloader flag and the end-address flag are handed to the parser along with the data.
 */
using System;
using System.Collections.Generic;
using HexLib;
using HexLib.Binary;

namespace IglaLib
{
    public class NRFFirmwareInfoFactory
    {
        /// <summary>
        /// Matches the highest case that ParserForRevision accepts.
        /// </summary>
        public const byte MaxSupportedRevision = 6;

        /// <summary>
        /// In every layout the private section starts 0x100 bytes after the public one.
        /// </summary>
        public const uint PublicSectionAddress_NoBootloader = 0x01F800;
        public const uint PrivateSectionAddress_NoBootloader = 0x01F900;

        public const uint PublicSectionAddress_WithBootloader_sdk13 = 0x072400;
        public const uint PrivateSectionAddress_WithBootloader_sdk13 = 0x072500;

        public const uint PublicSectionAddress_WithBootloader_sdk15 = 0x069C00;
        public const uint PrivateSectionAddress_WithBootloader_sdk15 = 0x069D00;

        /// <summary>
        /// Used only to set the end-address flag, when the image runs past the bootloader start.
        /// </summary>
        public const uint BootloaderStartAddress_sdk13 = 0x073000;
        public const uint BootloaderStartAddress_sdk15 = 0x06D000;


        public const uint PublicSectionAddress_nrf52810_NoBootloader = 0x026600;
        public const uint PrivateSectionAddress_nrf52810_NoBootloader = 0x026700;


        /// <summary>
        /// Rejects invalid or encrypted input, then probes the candidate public addresses in a
        /// fixed order. Any failed step throws ArgumentException.
        /// </summary>
        public static NRFInfoParser ParseOriginalFile(IntelHexParser parser)
        {
            if (!parser.Valid || parser.IsEncriptedFirmware) throw new ArgumentException("Input file is not valid HEX file (or encrypted)");

            var binaries = IntelHexBinaries.FromIntelHexParser(parser);
            if (binaries == null) throw new ArgumentException("Can't convert HEX to binaries");

            uint pubSectionAddress;
            uint privSectionAddress;
            bool withBootloader;
            bool hasWeirdEndFF00;
            
            byte[] fbytes;
            // The order matters: the first address that holds a byte wins, so an image with data
            // at several of these addresses is taken as sdk13. Reading one byte is enough to get
            // the revision.
            if (binaries.GetBinarySlice(PublicSectionAddress_WithBootloader_sdk13, 1, out fbytes))  // sdk13 with bootloader
            {
                pubSectionAddress = PublicSectionAddress_WithBootloader_sdk13;
                privSectionAddress = PrivateSectionAddress_WithBootloader_sdk13;
                withBootloader = true;
                // For example, an EndAddress of 0x073100 is above 0x073000 and sets the flag. An
                // image ending at or below the bootloader start leaves it false.
                hasWeirdEndFF00 = binaries.EndAddress > BootloaderStartAddress_sdk13;
            }
            else if (binaries.GetBinarySlice(PublicSectionAddress_WithBootloader_sdk15, 1, out fbytes))   // sdk15 with bootloader
            {
                pubSectionAddress = PublicSectionAddress_WithBootloader_sdk15;
                privSectionAddress = PrivateSectionAddress_WithBootloader_sdk15;
                withBootloader = true;
                hasWeirdEndFF00 = binaries.EndAddress > BootloaderStartAddress_sdk15;
            }
            else if (binaries.GetBinarySlice(PublicSectionAddress_NoBootloader, 1, out fbytes))     // without bootloader
            {
                pubSectionAddress = PublicSectionAddress_NoBootloader;
                privSectionAddress = PrivateSectionAddress_NoBootloader;
                withBootloader = false;
                hasWeirdEndFF00 = false;
            }
            else throw new ArgumentException("Can't recognise NRF firmware type");

            // fbytes[0] is the first byte of the public section, its revision. A revision outside
            // 0 to 6 throws from ParserForRevision.
            var parserObj = ParserForRevision(fbytes[0]);

            byte[] publicData;
            // Slice lengths come from the parser, so the revision decides how much is read. For
            // example, revision 6 reads 126 public bytes and 17 private bytes.
            if (!binaries.GetBinarySlice(pubSectionAddress, parserObj.PublicSectionSize, out publicData))
                throw new ArgumentException("Can't get public description structure data");

            byte[] privateData;
            if (!binaries.GetBinarySlice(privSectionAddress, parserObj.PrivateSectionSize, out privateData))
                throw new ArgumentException("Can't get private description structure data");

            // The section addresses and both flags go to the parser together with the raw bytes.
            parserObj.ParseData(publicData, privateData, pubSectionAddress, privSectionAddress, withBootloader, hasWeirdEndFF00);

            return parserObj;
        }


        /// <summary>
        /// Same flow as ParseOriginalFile, but the layout is chosen from the address high words
        /// that the hex records declare, not from probing alone.
        /// </summary>
        public static NRFInfoParser ParseOriginalFileWithBootloader(IntelHexParser parser)
        {
            if (!parser.Valid || parser.IsEncriptedFirmware) throw new ArgumentException("Input file is not valid HEX file (or encrypted)");

            var binaries = IntelHexBinaries.FromIntelHexParser(parser);
            if (binaries == null) throw new ArgumentException("Can't convert HEX to binaries");

            uint pubSectionAddress;
            uint privSectionAddress;
            bool withBootloader;
            bool hasWeirdEndFF00;

            // Holds the high word of each extended linear address record that is 6 or more, in
            // file order. Only the first entry is consulted below.
            List<ushort> hiWordSegmentsNumber = new List<ushort>();
            foreach (var record in parser.Records)
            {
                var ea = record as IntelHexExtendedLinearAddressRecord;
                if (ea != null && ea.AddressHiWord >= 6) hiWordSegmentsNumber.Add(ea.AddressHiWord);
            }

            byte[] fbytes;
            // With no such record, all data lies below 0x060000. The nRF52810 layout is tried
            // first and needs a full trial parse, then the plain no-bootloader layout.
            if (hiWordSegmentsNumber.Count == 0)
            {
                if (tryParseNRF52810NoBootloaderBinaries(binaries, out fbytes))  // without bootloader   NRF52810
                {
                    pubSectionAddress = PublicSectionAddress_nrf52810_NoBootloader;
                    privSectionAddress = PrivateSectionAddress_nrf52810_NoBootloader;
                    withBootloader = false;
                    hasWeirdEndFF00 = false;
                }
                else if (binaries.GetBinarySlice(PublicSectionAddress_NoBootloader, 1, out fbytes))  // without bootloader
                {
                    pubSectionAddress = PublicSectionAddress_NoBootloader;
                    privSectionAddress = PrivateSectionAddress_NoBootloader;
                    withBootloader = false;
                    hasWeirdEndFF00 = false;
                }
                else throw new ArgumentException("Can't recognise NRF firmware type");
            }
            else if (hiWordSegmentsNumber[0] == 6)
            {
                if (binaries.GetBinarySlice(PublicSectionAddress_WithBootloader_sdk15, 1, out fbytes))   // sdk15 with bootloader
                {
                    pubSectionAddress = PublicSectionAddress_WithBootloader_sdk15;
                    privSectionAddress = PrivateSectionAddress_WithBootloader_sdk15;
                    withBootloader = true;
                    hasWeirdEndFF00 = binaries.EndAddress > BootloaderStartAddress_sdk15;
                }
                else throw new ArgumentException("Can't recognise NRF firmware type");
            }
            else if (hiWordSegmentsNumber[0] == 7)
            {
                if (binaries.GetBinarySlice(PublicSectionAddress_WithBootloader_sdk13, 1, out fbytes))  // sdk13 with bootloader
                {
                    pubSectionAddress = PublicSectionAddress_WithBootloader_sdk13;
                    privSectionAddress = PrivateSectionAddress_WithBootloader_sdk13;
                    withBootloader = true;
                    hasWeirdEndFF00 = binaries.EndAddress > BootloaderStartAddress_sdk13;
                }
                else throw new ArgumentException("Can't recognise NRF firmware type");
            }
            else throw new ArgumentException("Can't recognise NRF firmware type");
       

            // Every path that reaches this point has assigned fbytes. All other paths have thrown.
            var parserObj = ParserForRevision(fbytes[0]);

            byte[] publicData;
            if (!binaries.GetBinarySlice(pubSectionAddress, parserObj.PublicSectionSize, out publicData))
                throw new ArgumentException("Can't get public description structure data");

            byte[] privateData;
            if (!binaries.GetBinarySlice(privSectionAddress, parserObj.PrivateSectionSize, out privateData))
                throw new ArgumentException("Can't get private description structure data");

            parserObj.ParseData(publicData, privateData, pubSectionAddress, privSectionAddress, withBootloader, hasWeirdEndFF00);

            return parserObj;
        }





        /// <summary>
        /// Returns a new parser instance for revisions 0 through 6 and throws ArgumentException for
        /// any other value.
        /// </summary>
        private static NRFInfoParser ParserForRevision(byte revision)
        {
            switch (revision)
            {
                case 0:
                    return new NRFinfoParserRev0();
                case 1:
                    return new NRFinfoParserRev1();
                case 2:
                    return new NRFinfoParserRev2();
                case 3:
                    return new NRFinfoParserRev3();
                case 4:
                    return new NRFinfoParserRev4();
                case 5:
                    return new NRFinfoParserRev5();
                case 6:
                    return new NRFinfoParserRev6();
                default:
                    throw new ArgumentException(string.Format("Parser not implemented for revision: {0}", revision.ToString()));
            }
        }


        /// <summary>
        /// Tells the nRF52810 layout apart by parsing it in full and checking the softdevice name.
        /// It returns true only for revision 5 or higher with a softdevice string that, once
        /// trimmed and lowercased, starts with "s112_". The revision byte is passed out through
        /// revisionData even when the method returns false.
        /// </summary>
        private static bool tryParseNRF52810NoBootloaderBinaries(IntelHexBinaries binaries, out byte[] revisionData)
        {
            if (!binaries.GetBinarySlice(PublicSectionAddress_nrf52810_NoBootloader, 1, out revisionData)) return false;
            // Revisions below 5 are turned down before any parser is built.
            if (revisionData[0] < 5) return false;

            var parserObj = ParserForRevision(revisionData[0]);

            byte[] publicData;
            if (!binaries.GetBinarySlice(PublicSectionAddress_nrf52810_NoBootloader, parserObj.PublicSectionSize, out publicData))
                return false;

            byte[] privateData;
            if (!binaries.GetBinarySlice(PrivateSectionAddress_nrf52810_NoBootloader, parserObj.PrivateSectionSize, out privateData))
                return false;

            // This trial parser is thrown away. On success the caller builds and fills a new one
            // from the same addresses.
            parserObj.ParseData(publicData, privateData, PublicSectionAddress_nrf52810_NoBootloader, PrivateSectionAddress_nrf52810_NoBootloader, false, false);

            if (!parserObj.Info.SoftdeviceVersion.Text.Trim().ToLower().StartsWith("s112_")) return false;

            return true;
        }
    }
}
