/*
 * Computes a 32-bit CRC over a settings page, MSB first without bit reflection, with polynomial
 * 0x04C11DB7, initial value 0 and a final XOR with 0xFFFFFFFF.
 */
namespace IglaLib.Stm.SettingsRev2
{
    public static class SettingsCRC32
    {
        private class CRCSettings
        {
            public int width { get; private set; }
            public uint poly { get; private set; }
            public uint init { get; private set; }
            public uint xorout { get; private set; }

            public CRCSettings()
            {
                width = 32;
                poly = 0x04C11DB7;  //0x4C11DB7  (POLYNOMIAL)
                init = 0;           //0x0  (INIT_VALUE)
                xorout = 0xFFFFFFFF;//0xFFFFFFFF (XOR_OUT_VALUE)
            }
        }

        public static uint Calculate(byte[] data)
        {
            CRCSettings sett = new CRCSettings();
            uint crc = sett.init;
            uint retVal = 0x00000000;
            // The last four bytes are left out because SettingsSectionRev2 stores the CRC there.
            // Arrays of four bytes or fewer return 0.
            for (int i = 0; i < data.Length - 4; i++)
            {
                retVal = ProcessByte(data[i], sett, ref crc);
            }

            return retVal;
        }

        /// <summary>
        /// Example: from crc 0, byte 0x01 gives 0x01000000. Seven plain shifts reach 0x80000000,
        /// and the eighth shifts out the top bit and XORs in the polynomial, giving 0x04C11DB7. The
        /// returned value is 0xFB3EE248, while crc keeps the un-XORed state for the next byte.
        /// </summary>
        private static uint ProcessByte(byte arg, CRCSettings sett, ref uint crc)
        {
            crc ^= ((uint)arg << (sett.width - 8));

            for (int i = 8; i > 0; --i)
            {
                crc = (crc & (1 << (sett.width - 1))) != 0 ? (crc << 1) ^ sett.poly : (crc << 1);
            }

            return (crc ^ sett.xorout);
        }

    }// class.
}
