/*
 * Holds the STM firmware flags as a bit-field struct over a 32-bit value. The flags are read from
 * 4 bytes and written back to 4 bytes.
 */
using System;
using HexLib;

namespace IglaLib
{
    public class STMFirmwareFlags
    {
        public const int DataSize = 4;

        public FlagsStruct FlagItems { get; private set; }
        public uint FlagsValue
        {
            get
            {
                // The value goes through HexLib's bit-field helpers and is narrowed from 64 bits
                // to uint.
                return (uint)FlagItems.ToUInt64();
            }
            set
            {
                FlagItems = value.CreateBitField<FlagsStruct>();
            }
        }

        /// <summary>
        /// Leaves FlagItems at its default struct value.
        /// </summary>
        public STMFirmwareFlags()
        {
        }
        public STMFirmwareFlags(uint value)
        {
            this.FlagsValue = value;
        }

        public byte[] toByteArray()
        {
            uint v = (uint)FlagItems.ToUInt64();
            return BitConverter.GetBytes(v);
        }

        private static STMFirmwareFlags FromData(byte[] data, int pos, bool bluetoothDataOrder)
        {
            try
            {
                if (data == null) throw new ArgumentNullException("Flags");
                if ((data.Length - pos) < DataSize) throw new ArgumentException(string.Format("Wrong FLAGS array size ({0}) or position ({1})", data.Length, pos));

                // The bluetooth form reads with BinUtils.UInt32FromByteArray, and the hex form
                // with BitConverter in host order.
                var i = bluetoothDataOrder ? BinUtils.UInt32FromByteArray(data, pos) : BitConverter.ToUInt32(data, pos);
                return new STMFirmwareFlags(i);
            }
            catch
            {
                // Unlike the NumericVersion and date readers, a failure here returns default flags
                // rather than null, so Info.Flags is never null after parsing.
                return new STMFirmwareFlags();
            }
        }

        public static STMFirmwareFlags FromHexData(byte[] data, int pos)
        {
            return FromData(data, pos, false);
        }
        public static STMFirmwareFlags FromBluetoothData(byte[] data, int pos)
        {
            return FromData(data, pos, true);
        }

        /// <summary>
        /// The BitFieldInfo pairs (0,1), (1,1) and (2,30) together span 32 positions, matching the
        /// 4-byte DataSize.
        /// </summary>
        [BitFieldNumberOfBits(4)]
        public struct FlagsStruct : IBitField
        {
            [BitFieldInfo(0, 1)]
            public bool immo_blk_def_on
            {
                get;
                set;
            }

            [BitFieldInfo(1, 1)]
            public bool alt_sm_out_15
            {
                get;
                set;
            }

            [BitFieldInfo(2, 30)]
            public byte reserve
            {
                get;
                set;
            }
        }
    }
}
