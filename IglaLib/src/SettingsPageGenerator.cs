/*
 * Builds the hex records for the STM settings page, choosing the page format from the firmware
 * description's revision.
 */
using HexLib;
using System.Collections.Generic;
using IglaLib.Stm.SettingsRev2;
using IglaLib.Stm.SettingsOld;

namespace IglaLib
{
    public static class SettingsPageGenerator
    {
        public const byte StartRevisionOfNewSettingsFormat = 2;

        public static List<IntelHexRecord> GenerateSettingsPageRecords(STMFirmwareInfo info, string openCode, string secretCode)
        {
            // Revision 2 and above build the new section from the whole info and the open code.
            // The secret code is used only by the old format, which also takes just the secondary
            // settings page address.
            if (info.Revision >= StartRevisionOfNewSettingsFormat)
            {
                SettingsSectionRev2 section = new SettingsSectionRev2(info, openCode);
                return section.toHexRecordsList();
            }
            else
            {
                SettingsSectionOld section = new SettingsSectionOld(info.SecondarySettingsPageAddress, openCode, secretCode);
                return section.toHexRecordsList();
            }
        }

    }
}
