/*
 * Builds the Intel HEX records for the older settings layout. The open code and the secret code
 * are each converted by STMCode and written back to back as a single data record at Address.
 */
using HexLib;
using System.Collections.Generic;
using System.Linq;

namespace IglaLib.Stm.SettingsOld
{
    public sealed class SettingsSectionOld
    {
        public uint Address { get; private set; }
        public string OpenCode { get; private set; }
        public string SecretCode { get; private set; }

        public SettingsSectionOld(uint address, string openCode, string secretCode)
        {
            Address = address;
            OpenCode = openCode;
            SecretCode = secretCode;
        }

        public List<IntelHexRecord> toHexRecordsList()
        {
            List<byte> settingsData = new();
            settingsData.AddRange(STMCode.FromString(OpenCode, 5).toByteArray());
            settingsData.AddRange(STMCode.FromString(SecretCode, 4).toByteArray());

            List<IntelHexRecord> result = new();
            // The extended linear address record supplies the upper 16 bits, so the data record
            // carries only the low word. The data must therefore stay within one 64 KiB segment.
            result.Add(new IntelHexExtendedLinearAddressRecord(BinUtils.HIWORD(Address)));
            result.Add(new IntelHexDataRecord(BinUtils.LOWORD(Address), settingsData.ToArray()));
            return result;
        }
    }// class.

}// namespace.
