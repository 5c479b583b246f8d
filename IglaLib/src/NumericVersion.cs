/*
 * Holds a major.minor version made of two 16-bit numbers. It reads the version from 2- or 4-byte
 * fields of a byte array, writes it back, and supports equality and ordering. The hex form reads
 * the 4-byte field with BitConverter and the bluetooth form with BinUtils. The 2-byte form takes
 * one byte for each part. Ordering compares the major part first, then the minor part.
 */
using System;
using HexLib;

namespace IglaLib
{
    public class NumericVersion
    {
        public const int DataSize = 4;

        public ushort MajorVersion { get; private set; }
        public ushort MinorVersion { get; private set; }

        public NumericVersion(ushort major, ushort minor)
        {
            MajorVersion = major;
            MinorVersion = minor;
        }

        /// <summary>
        /// Any failure returns null instead of throwing: null data, a len other than 2 or 4, too
        /// few bytes, or an exception while reading. Callers must allow for a null version. For
        /// example, len 4 at startIndex 35 needs data.Length of at least 39.
        /// </summary>
        private static NumericVersion FromData(byte[] data, int startIndex, int len, bool bluetoothDataOrder)
        {
            try
            {
                if (data == null) throw new ArgumentNullException("version");
                if (len != 2 && len != 4) throw new ArgumentException(string.Format("len must be equal to 2 or 4 ({0} given)", len));
                if (data.Length - startIndex < len) throw new ArgumentException(string.Format("Wrong version array size ({0}) or startIndex ({1}) for len ({2})", data.Length, startIndex, len));

                if (len == 2)
                {
                    // Each part is a whole byte, so {3, 1} gives 3.1.
                    ushort maj = data[startIndex];
                    ushort min = data[startIndex + 1];

                    return new NumericVersion(maj, min);
                }

                if (len == 4)
                {
                    ushort maj;
                    ushort min;

                    if (bluetoothDataOrder)
                    {
                        // The bluetooth form reads both halves with BinUtils.UInt16FromByteArray
                        // instead of BitConverter.
                        maj = HexLib.BinUtils.UInt16FromByteArray(data, startIndex);
                        min = HexLib.BinUtils.UInt16FromByteArray(data, startIndex + 2);

                        return new NumericVersion(maj, min);
                    }
                    else
                    {
                        maj = BitConverter.ToUInt16(data, startIndex);
                        min = BitConverter.ToUInt16(data, startIndex + 2);

                        return new NumericVersion(maj, min);
                    }

                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public static NumericVersion FromHexData(byte[] data, int startIndex, int len)
        {
            return FromData(data, startIndex, len, false);
        }
        public static NumericVersion FromBluetoothData(byte[] data, int startIndex, int len)
        {
            return FromData(data, startIndex, len, true);
        }



        public override string ToString()
        {
            // For example, major 3 and minor 12 print as "3.12".
            return string.Format("{0}.{1}", MajorVersion, MinorVersion);
        }

        /// <summary>
        /// в выходном массиве Major-Minor
        /// </summary>
        public byte[] toByteArray4()
        {
            byte[] ret = new byte[4];
            // Both parts are written with BitConverter, so the result reads back with
            // FromHexData(data, i, 4) on the same host.
            ret.SetData(0, BitConverter.GetBytes(this.MajorVersion));
            ret.SetData(2, BitConverter.GetBytes(this.MinorVersion));
            return ret;
        }
        /// <summary>
        /// в выходном массиве Major-Minor
        /// </summary>
        public byte[] toByteArray2()
        {
            // Each part keeps only its low byte. For example, major 300 (0x12C) is written as 44
            // (0x2C).
            return new byte[] { (byte)this.MajorVersion, (byte)this.MinorVersion };
        }


        public bool GreatherOrEqualsTo(NumericVersion other)
        {
            return NumericVersion.Compare(this, other) >= 0;
        }

        public bool GreatherOrEqualsTo(ushort major, ushort minor)
        {
            return GreatherOrEqualsTo(new NumericVersion(major, minor));
        }

        public bool LessOrEqualsTo(NumericVersion other)
        {
            return NumericVersion.Compare(this, other) <= 0;
        }

        public bool LessOrEqualsTo(ushort major, ushort minor)
        {
            return LessOrEqualsTo(new NumericVersion(major, minor));
        }

        public override int GetHashCode()
        {
            // Equal versions always get equal hashes. Swapped pairs such as 1.2 and 2.1 hash alike
            // (both 3).
            return MajorVersion ^ MinorVersion;
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as NumericVersion);
        }
        public bool Equals(NumericVersion other)
        {
            if ((object)other == null) return false;
            if (object.ReferenceEquals(this, other)) return true;
            return other.MajorVersion == this.MajorVersion && other.MinorVersion == this.MinorVersion;
        }

        public static bool operator ==(NumericVersion first, NumericVersion second)
        {
            // Two nulls are equal, and null never equals a non-null version.
            if ((object)first == null)
            {
                return (object)second == null;
            }
            return first.Equals(second);
        }
        public static bool operator !=(NumericVersion first, NumericVersion second)
        {
            return !(first == second);
        }

        public static bool operator <(NumericVersion first, NumericVersion second)
        {
            // Compare returns only -1, 0 or 1, so checking for exactly -1 or 1 is the same as
            // checking the sign.
            return NumericVersion.Compare(first, second) == -1;
        }
        public static bool operator >(NumericVersion first, NumericVersion second)
        {                                                           
            return NumericVersion.Compare(first, second) == 1;
        }
        public static bool operator <=(NumericVersion first, NumericVersion second)
        {
            return NumericVersion.Compare(first, second) <= 0;
        }
        public static bool operator >=(NumericVersion first, NumericVersion second)
        {
            return NumericVersion.Compare(first, second) >= 0;
        }

        /// <summary>
        /// Both arguments are dereferenced, so null in Compare or in any ordering operator throws
        /// NullReferenceException. For example, comparing 2.0 with 1.9 returns 1 on the major part
        /// alone.
        /// </summary>
        public static int Compare(NumericVersion first, NumericVersion second)
        {
            if (first.MajorVersion > second.MajorVersion) return 1;
            if (first.MajorVersion < second.MajorVersion) return -1;
            if (first.MinorVersion > second.MinorVersion) return 1;
            if (first.MinorVersion < second.MinorVersion) return -1;
            return 0;
        }

        /// <summary>
        /// A single shared 0.0 instance. Equality is by value, so any 0.0 version equals it.
        /// </summary>
        public static NumericVersion Invalid { get; } = new NumericVersion(0, 0);
    }
}
