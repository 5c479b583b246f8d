/*
 * Packs and unpacks values whose properties each own a bit range of a 64-bit integer. Properties
 * are marked with BitFieldInfo(offset, length), and the class-level BitFieldNumberOfBits sets how
 * many bits ToBinaryString prints. ToUInt64 and CreateBitField find the marked properties by
 * reflection and reverse each other for values that fit their fields. On the way in, each value is
 * masked to its length and shifted to its offset; on the way out, it is shifted back and masked.
 */
using System;
using System.Text;
using System.Reflection;
using System.Linq;


namespace IglaLib
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class BitFieldNumberOfBitsAttribute : Attribute
    {
        public byte BitCount { get; private set; }

        /// <summary>
        /// The check runs when the attribute is instantiated, which happens as reflection reads it
        /// through GetCustomAttributes.
        /// </summary>
        public BitFieldNumberOfBitsAttribute(byte bitCount)
        {
            if (bitCount < 1 || bitCount > 64)
                throw new ArgumentOutOfRangeException("bitCount", bitCount, "The number of bits must be between 1 and 64.");
            this.BitCount = bitCount;
        }

    }


    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class BitFieldInfoAttribute : Attribute
    {
        /// <summary>
        /// Offset and length are not checked, so fields may overlap; overlapping bits are ORed
        /// together.
        /// </summary>
        public BitFieldInfoAttribute(byte offset, byte length)
        {
            this.Offset = offset;
            this.Length = length;
        }
        public byte Offset { get; private set; }
        public byte Length { get; private set; }
    }

    /// <summary>
    /// Marks a type whose BitFieldInfo properties pack into one value.
    /// </summary>
    public interface IBitField
    {
    }

    public static class IBitFieldExtensions
    {
        /// <summary>
        /// Only public properties that carry BitFieldInfo contribute. Each field is ORed in, so the
        /// order in which reflection returns properties does not change the result. Example: Offset
        /// 3, Length 2 and value 7 give mask 0b11, then 7 &amp; 3 = 3, shifted to 0b11000 (24); the
        /// high bit is dropped silently. Convert.ToUInt64 throws for a negative value.
        /// </summary>
        public static UInt64 ToUInt64(this IBitField obj)
        {
            //  Init the result
            UInt64 result = 0;

            //  Get the Type
            Type objType = obj.GetType();

            //  Process all properties
            PropertyInfo[] properties = objType.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                object[] attributes = property.GetCustomAttributes(typeof(BitFieldInfoAttribute), false);
                BitFieldInfoAttribute propAttr
                    = attributes.FirstOrDefault() as BitFieldInfoAttribute;
                if (propAttr != null)
                {
                    //  Init the mask
                    UInt64 mask = 0;
                    for (byte j = 0; j < propAttr.Length; j++)
                        mask |= ((UInt64)0x1 << j);

                    //  Get the value
                    UInt64 tmp = Convert.ToUInt64(property.GetValue(obj, null));

                    //  Update the result
                    result |= ((tmp & mask) << propAttr.Offset);
                }
            }

            return result;
        }


        /// <summary>
        /// Return a human readable string that represent the BitField.
        /// </summary>
        public static string ToBinaryString(this IBitField obj)
        {
            Type attrType = typeof(BitFieldNumberOfBitsAttribute);

            object[] attributes = obj.GetType().GetCustomAttributes(attrType, false);
            BitFieldNumberOfBitsAttribute nbBitAttr
                = attributes.FirstOrDefault() as BitFieldNumberOfBitsAttribute;


            if (nbBitAttr == null)
                throw new Exception(
                    $"The attribute 'BitFieldNumberOfBitsAttribute' has to be \r\n            added to the struct '{obj.GetType().Name}'.");

            var sb = new StringBuilder(nbBitAttr.BitCount);

            UInt64 temp = obj.ToUInt64();

            // Bits print from BitCount - 1 down to 0, most significant first, and bits at or above
            // BitCount are not shown. Example: BitCount 4 and value 5 give "0101".
            for (int i = (nbBitAttr.BitCount - 1); i >= 0; i--)
            {
                sb.Append((temp & ((UInt64)0x1 << i)) > 0 ? "1" : "0");
            }

            return sb.ToString();
        }



        public static T CreateBitField<T>(UInt64 value)
            where T : struct
        {
            // Boxing T into objT lets PropertyInfo.SetValue change one shared copy, which the
            // final unboxing returns. Setting through an unboxed T would change a temporary copy
            // instead.
            object objT = new T();

            //  Process all properties
            PropertyInfo[] properties = objT.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                object[] attributes = property.GetCustomAttributes(typeof(BitFieldInfoAttribute), false);
                BitFieldInfoAttribute propAttr
                    = attributes.FirstOrDefault() as BitFieldInfoAttribute;

                if (propAttr != null)
                {
                    // This is the same mask as in ToUInt64, built as 2^Length - 1. Example: Length
                    // 2 gives 3, so value 24 at Offset 3 yields (24 >> 3) & 3 = 3.
                    UInt64 mask = (UInt64)(Math.Pow(2, propAttr.Length)) - 1;
                    // Enum properties get the extracted bits through Enum.ToObject, others through
                    // ChangeType; a result that does not fit a non-enum type throws.
                    object newVal = property.PropertyType.IsEnum
                        ? Enum.ToObject(property.PropertyType, (value >> propAttr.Offset) & mask)
                        : Convert.ChangeType((value >> propAttr.Offset) & mask, property.PropertyType);
                    property.SetValue(objT, newVal, null);
                }
            }

            return (T)objT;
        }

        /// <summary>
        /// The uint is widened to 64 bits, so fields at offsets above 31 always read as zero.
        /// </summary>
        public static T CreateBitField<T>(this uint value)
            where T : struct => CreateBitField<T>((UInt64)value);

    }
}
