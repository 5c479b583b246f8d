/*
 * Returns the Intel HEX records for a Pelvitix-2 image: an extended linear address record, a data
 * record with the code bytes, then a data record with the settings bytes. Both addresses come from
 * PelvitixAddressRoutine.
 */
using HexLib;
using System.Collections.Generic;

namespace IglaLib.stm.pelvitix
{
    /// <summary>
    /// Writes the PIN and the settings block at fixed Pelvitix-2 addresses.
    /// </summary>
    public static class Pelvitix2SettingsPageGeneratorcs
    {
        public static List<IntelHexRecord> GenerateSettingsPageRecords(PelvitixFirmwareCode code, PelvitixFirmwareSettings settings)
        {
            uint address = PelvitixAddressRoutine.Pelvitix2PinAddress;
            uint settingsAddress = PelvitixAddressRoutine.Pelvitix2SettingsAddress;

            List<IntelHexRecord> result = new();
            result.Add(new IntelHexExtendedLinearAddressRecord(BinUtils.HIWORD(address)));
            result.Add(new IntelHexDataRecord(BinUtils.LOWORD(address), code.toByteArray()));

            // A second extended address record is needed only when the settings lie in another 64
            // KiB segment. With 0x0800E000 and 0x0800E100 both upper words are 0x0800, so it is
            // skipped.
            if (BinUtils.HIWORD(address) != BinUtils.HIWORD(settingsAddress)) result.Add(new IntelHexExtendedLinearAddressRecord(BinUtils.HIWORD(settingsAddress)));
            result.Add(new IntelHexDataRecord(BinUtils.LOWORD(settingsAddress), settings.toByteArray()));

            return result;
        }

    }// class.
}
