/*
 * Holds ASCII text of at most 16 characters, stored as a 17-byte block: a length byte, then the
 * text, then zero bytes for the rest.
 */
using System;

namespace IglaLib
{
    public sealed class StringInfo
    {
        public const int DataSize = 17;
        public const int MaxTextLength = 16;

        public string Text { get; private set; }

        private StringInfo(string text)
        {
            Text = text;
        }

        public static StringInfo FromString(string text)
        {
            // Text over 16 characters, or null text, makes this return null instead of throwing.
            try
            {
                if (text.Length > MaxTextLength) throw new ArgumentException($"Text length must be <= {MaxTextLength.ToString()}");
                return new StringInfo(text);
            }
            catch
            {
                return null;
            }
        }

        public static StringInfo FromByteArray(byte[] data, int pos)
        {
            // The length byte decides how many bytes are read. A length above 16 yields null, and
            // a length reaching past the end of the array makes GetString throw.
            int size = data[pos];
            string text = System.Text.Encoding.ASCII.GetString(data, pos + 1, size);
            return FromString(text);
        }

        public static StringInfo FromByteArray(byte[] data)
        {
            return FromByteArray(data, 0);
        }

        public byte[] toByteArray()
        {
            byte[] data = new byte[DataSize];
            // Example: "AB" gives {2, 0x41, 0x42} followed by fourteen zeros. ASCII encoding turns
            // non-ASCII characters into '?'.
            byte[] content = System.Text.Encoding.ASCII.GetBytes(Text);
            data[0] = (byte)content.Length;
            Buffer.BlockCopy(content, 0, data, 1, content.Length);
            return data;
        }

        public override string ToString()
        {
            return Text;
        }

        public bool isNumeric(string code)
        {
            // Empty text counts as numeric.
            foreach (char c in Text)
            {
                if (!char.IsDigit(c)) return false;
            }
            return true;
        }
    }
}
