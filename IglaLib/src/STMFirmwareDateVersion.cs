/*
 * An STM firmware version that is a date. Each stored byte's hex digits are read as decimal
 * digits, so 0x17 means 17. The hex-file order stores day, month and year; the bluetooth order
 * stores year, month and day after a leading byte; ToRawData writes either order back. A one-digit
 * year means 2010 plus the year, and a larger one means 2000 plus the year. The year format is
 * remembered so that output matches input.
 */
using System;
using System.Text;
using System.Globalization;

namespace IglaLib
{
    public class STMFirmwareDateVersion
    {
        private static STMFirmwareDateVersion invalidStmFirmwareDateVersion;

        public DateTime Date { get; private set; }
        private DateFormat Format { get; set; }

        public enum DateFormat
        {
            YMMDD = 0, YYMMDD
        }

        public static STMFirmwareDateVersion InvalidStmFirmwareDateVersion
        {
            get
            {
                // Created on first use and shared. Its Date and Format keep their default values.
                return invalidStmFirmwareDateVersion ?? (invalidStmFirmwareDateVersion = new STMFirmwareDateVersion());
            }
        }

        private STMFirmwareDateVersion()
        {
        }

        private STMFirmwareDateVersion(int y, int m, int d)
        {
            // For example, y=5 gives 2015 in YMMDD format, and y=17 gives 2017 in YYMMDD. A month
            // or day that is out of range throws here, which FromData catches.
            this.Date = new DateTime(y <= 9 ? 2010 + y : 2000 + y, m, d);
            Format = (y <= 9) ? DateFormat.YMMDD : DateFormat.YYMMDD;
        }

        private static STMFirmwareDateVersion FromData(byte[] data, int startIndex, bool bluetoothDataOrder)
        {
            try
            {
                if (data == null) throw new ArgumentNullException("version");
                if (data.Length - startIndex < 4) throw new ArgumentException(string.Format("Wrong version array size ({0}) or startIndex ({1})", data.Length, startIndex));

                int yy, mm, dd;

                if (bluetoothDataOrder)
                {
                    // Each byte is printed as hex and then parsed as a decimal number. A byte such
                    // as 0x1A prints as "1a" and fails to parse, so FromData returns null, as it
                    // does for short or null input.
                    yy = int.Parse(Convert.ToString(data[startIndex + 1], 16));
                    mm = int.Parse(Convert.ToString(data[startIndex + 2], 16));
                    dd = int.Parse(Convert.ToString(data[startIndex + 3], 16));

                    return new STMFirmwareDateVersion(yy, mm, dd);
                }
                else
                {
                    dd = int.Parse(Convert.ToString(data[startIndex + 0], 16));
                    mm = int.Parse(Convert.ToString(data[startIndex + 1], 16));
                    yy = int.Parse(Convert.ToString(data[startIndex + 2], 16));

                    return new STMFirmwareDateVersion(yy, mm, dd);
                }
            }
            catch
            {
                return null;
            }
        }

        public byte[] ToRawData(bool bluetoothDataOrder)
        {
            // Reverses the read: for example, 2017 in YYMMDD format becomes "17" and then byte
            // 0x17. The fourth byte is always zero.
            var yStr = Format == DateFormat.YMMDD ? (Date.Year - 2010).ToString("00") : (Date.Year - 2000).ToString("00");
            var mStr = Date.Month.ToString("00");
            var dStr = Date.Day.ToString("00");

            byte y = byte.Parse(yStr, NumberStyles.HexNumber);
            byte m = byte.Parse(mStr, NumberStyles.HexNumber);
            byte d = byte.Parse(dStr, NumberStyles.HexNumber);

            if (bluetoothDataOrder)
                return new byte[4] { 0, y, m, d };
            else
                return new byte[4] { d, m, y, 0 };
        }

        public static STMFirmwareDateVersion FromHexData(byte[] data, int startIndex)
        {
            return FromData(data, startIndex, false);
        }
        public static STMFirmwareDateVersion FromBluetoothData(byte[] data, int startIndex)
        {
            return FromData(data, startIndex, true);
        }

        public static STMFirmwareDateVersion FromCode(uint code)
        {
            // The bytes come from BitConverter in host order. On a little-endian host, code
            // 0x00170315 gives {15,03,17,00}, which reads as day 15, month 3, year 17, that is
            // 2017-03-15.
            return FromHexData(BitConverter.GetBytes(code), 0);
        }

        public override string ToString()
        {
            // The YMMDD format prints a one-digit year, so 2015-03-15 prints as "50315", while
            // YYMMDD gives "170315" for 2017-03-15.
            return Format == DateFormat.YMMDD ? string.Format("{0}{1}{2}", (Date.Year - 2010).ToString("0"), Date.Month.ToString("00"), Date.Day.ToString("00")) :
                        string.Format("{0}{1}{2}", (Date.Year - 2000).ToString("00"), Date.Month.ToString("00"), Date.Day.ToString("00"));
        }
    }
}
