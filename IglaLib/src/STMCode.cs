/*
 * Wraps a digit-only code string checked at creation and turns it into four bytes, lowest first.
 */
using System;

namespace IglaLib
{
    public class STMCode
    {
        public string Code
        {
            get;
            private set;
        }

        private STMCode(string code)
        {
            this.Code = code;
        }

        /// <summary>
        /// выходной массив имеет первый байт - младший, последний - старший
        /// </summary>
        public byte[] toByteArray()
        {
            // Left-pads the code to 8 characters with zeros, reads each pair of characters as a
            // hex byte, then reverses the bytes. For example, "1234" becomes "00001234", then
            // {00,00,12,34}, then {34,12,00,00}. Only the first 8 characters of a longer code are
            // used.
            string workWith = this.Code;

            byte[] ret = new byte[4];

            if (workWith.Length < 8)
            {
                int diff = 8 - workWith.Length;
                for (int c = 0; c < diff; c++)
                    workWith = workWith.Insert(0, "0");
            }

            for (int c = 0; c < 4; c++)
            {
                string tmpStr = workWith.Substring(c * 2, 2);
                ret[c] = HexLib.BinUtils.ByteFromHexString(tmpStr);
            }

            Array.Reverse(ret);

            return ret;
        }

        public override string ToString()
        {
            return Code;
        }

        public static STMCode FromString(string code, int length)
        {
            // The code is checked with uint.TryParse, so it must also fit in a uint.
            if (code.Length != length) throw new ArgumentException(string.Format("Code length must be {0}, code: \"{1}\"", length.ToString(), code));
            uint dummy;
            if (!uint.TryParse(code, out dummy)) throw new ArgumentException(string.Format("Code must contain only 0-9 symbols, code: \"{0}\"", code));
            return new STMCode(code);
        }
    }
}
