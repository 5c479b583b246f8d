/*
 * Wraps a DateTime stamp and converts it to and from a fixed 18-byte ASCII field made of date
 * digits, a 'T', time digits and an hour offset. The parameterless constructor and Update take the
 * current local time. toByteArray encodes the formatted text, and FromByteArray decodes exactly
 * DataSize bytes at a given offset, returning null when they do not parse.
 */
using System;
using System.Text;
using System.Globalization;

namespace IglaLib
{
    public sealed class FlashingDateTime
    {
        /// <summary>
        /// The width is 4 year + 2 month + 2 day + 1 'T' + 2 hour + 2 minute + 2 second + 3 offset
        /// such as "+02", which gives 18 ASCII bytes; the firmware info parsers advance their
        /// offset by this constant.
        /// </summary>
        public const int DataSize = 18;
        /// <summary>
        /// "yyy" prints at least three year digits, so years 1000 to 9999 still come out as four
        /// digits and match the four-digit pattern that FromByteArray parses.
        /// </summary>
        private const string DateTimeFormat = "yyyMMdd'T'HHmmsszz";

        public DateTime Value { get; set; }

        public FlashingDateTime()
        {
            Value = DateTime.Now;
        }

        public FlashingDateTime(DateTime value)
        {
            Value = value;
        }

        public void Update()
        {
            Value = DateTime.Now;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public string ToISO8601String()
        {
            return Value.ToString(DateTimeFormat);
        }

        public byte[] toByteArray()
        {
            return Encoding.ASCII.GetBytes(ToISO8601String());
        }

        public static FlashingDateTime FromByteArray(byte[] data, int pos)
        {
            // This read is outside the try, so fewer than 18 bytes after pos throws instead of
            // returning null.
            string s = Encoding.ASCII.GetString(data, pos, FlashingDateTime.DataSize);
            try
            {
                // The parse uses the invariant culture and the exact compact format with a four-digit
                // year; any parse failure gives null instead of an exception.
                DateTime d = DateTime.ParseExact(s, "yyyyMMdd'T'HHmmsszz", CultureInfo.InvariantCulture);
                return new FlashingDateTime(d);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static FlashingDateTime FromByteArray(byte[] data)
        {
            return FlashingDateTime.FromByteArray(data, 0);
        }
    }
}
