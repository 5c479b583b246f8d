/*
 * Holds ASCII text stored in a fixed-width field ended by a zero byte. Reading stops at the first
 * zero; writing pads with zeros.
 */
using System;

namespace IglaLib
{
    public sealed class ZeroTerminatedStringInfo
    {
        public string Text { get; private set; }

        public ZeroTerminatedStringInfo()
        {
            Text = "";
        }

        public ZeroTerminatedStringInfo(string text)
        {
            Text = text;
        }

        public static ZeroTerminatedStringInfo FromByteArray(byte[] data, int pos, int maxTextLengthWithTerminator)
        {
            int realTextLength = 0;
            // Stops at the first zero within the field; with no zero, all
            // maxTextLengthWithTerminator bytes become text. For example, "ABC" followed by zeros
            // in a 32-byte field gives "ABC". Bytes pos to pos + width - 1 must exist unless a
            // zero comes earlier.
            for (int i = 0; i < maxTextLengthWithTerminator; i++) if (data[pos + i] == 0x00) break; else realTextLength++;
            string text = System.Text.Encoding.ASCII.GetString(data, pos, realTextLength);
            return new ZeroTerminatedStringInfo(text);
        }

        public override string ToString()
        {
            return Text;
        }

        public string ToStringOrDefault(string defaultText)
        {
            // Null or empty text yields defaultText.
            return string.IsNullOrEmpty(Text) ? defaultText : Text;
        }

        public byte[] toByteArray(int maxTextLengthWithTerminator)
        {
            byte[] data = new byte[maxTextLengthWithTerminator];
            byte[] content = System.Text.Encoding.ASCII.GetBytes(Text);
            // At most width - 1 bytes fit, so at least one zero terminator remains. With width 16,
            // 15 characters pass and 16 throw.
            if (content.Length > maxTextLengthWithTerminator - 1) throw new ArgumentException($"ZeroTerminatedStringInfo string \"{Text}\" is to long to be converted into array[{maxTextLengthWithTerminator}]");
            for (int i = 0; i < content.Length; i++) data[i] = content[i];
            return data;
        }
    }
}
