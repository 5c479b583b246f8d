using System;

namespace IglaLib
{
    /// <summary>
    /// Byte-array writers for the firmware description structures; the SetDataEx forms return the
    /// next write offset.
    /// </summary>
    public static class Extensions
    {
        public static void SetData(this byte[] self, int pos, byte[] value)
        {
            Buffer.BlockCopy(value, 0, self, pos, value.Length);
        }

        public static int SetDataEx(this byte[] self, int pos, byte value)
        {
            self[pos] = value;
            return pos + 1;
        }

        public static int SetDataEx(this byte[] self, int pos, byte[] value)
        {
            self.SetData(pos, value);
            return pos + value.Length;
        }

        /// <summary>
        /// Writes value if there is one; either way the offset moves by size.
        /// </summary>
        public static int SetDataExNullable(this byte[] self, int pos, byte[] value, int size)
        {
            if (value != null) self.SetData(pos, value);
            return pos + size;
        }

        /// <summary>
        /// Two bytes, low byte first.
        /// </summary>
        public static byte[] toByteArray(this ushort self)
        {
            return BitConverter.GetBytes(self);
        }
    }
}
