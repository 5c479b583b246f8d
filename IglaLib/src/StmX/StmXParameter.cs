/*
 * Decodes and re-encodes one settings parameter record: a 2-byte header whose bit fields give id,
 * access flag and value kind, then a value whose length the kind decides. FromData reads the
 * header at a position and copies the value bytes after it. Blob records instead hold a shift and
 * length into a later data area; their Value stays null until it is filled in, and ToByteArray
 * writes them back as shift and length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Author.GlobalConf;

namespace IglaLib.StmX
{
    public class StmXParameterHeader
    {
        public const int HeaderSize = 2;

        /// <summary>
        /// Id, SecureFlag and State are re-extracted from this word on each read, so the header
        /// round-trips unchanged.
        /// </summary>
        private readonly ushort rawData;

        public PARAM_ID_TYPE Id => (PARAM_ID_TYPE)(ushort)rawData.GetBitsFromShort(StmXParamHeaderOffsets.IdStartBit, StmXParamHeaderOffsets.IdBitCount);

        public PARAM_ACCESS_TYPE SecureFlag => (PARAM_ACCESS_TYPE)(ushort)rawData.GetBitsFromShort(StmXParamHeaderOffsets.SecureFlagStartBit, StmXParamHeaderOffsets.SecureFlagBitCount);

        public PARAM_DATA_TYPE State => (PARAM_DATA_TYPE)(ushort)rawData.GetBitsFromShort(StmXParamHeaderOffsets.StateStartBit, StmXParamHeaderOffsets.StateBitCount);

        /// <summary>
        /// Counts the bytes after the header. A blob counts 4 because its record holds two ushorts,
        /// shift and length, not the blob bytes; any other kind gives 0, leaving a bare 2-byte
        /// record.
        /// </summary>
        public int ValueSize
        {
            get
            {
                if (State == PARAM_DATA_TYPE.PARAM_8_t)
                    return 1;
                else if (State == PARAM_DATA_TYPE.PARAM_16_t)
                    return 2;
                else if (State == PARAM_DATA_TYPE.PARAM_32_t || State == PARAM_DATA_TYPE.PARAM_BLB_t)
                    return 4;
                else if (State == PARAM_DATA_TYPE.PARAM_64_t)
                    return 8;
                else
                    return 0;
            }
        }

        public StmXParameterHeader(byte[] data, int pos)
        {
            // Reads two bytes at pos in the machine's byte order and throws if fewer than two
            // bytes remain.
            rawData = BitConverter.ToUInt16(data, pos);
        }

        public byte[] ToByteArray() => BitConverter.GetBytes(rawData);
    }

    public class StmXParameterContainer
    {
        public StmXParameterHeader Header { get; private set; }

        public byte[] Value { get; internal set; }

        internal ushort Shift { get; private set; }

        internal ushort Len { get; private set; }

        internal bool IsBlob { get; }

        /// <summary>
        /// Used to step to the next record; for example, a 16-bit value gives 2 + 2 = 4 bytes.
        /// </summary>
        internal int RecordSize => StmXParameterHeader.HeaderSize + Header.ValueSize;

        public static StmXParameterContainer FromData(byte[] data, int pos)
        {
            var header = new StmXParameterHeader(data, pos);

            var state = header.State;
            // Value bytes start right after the header; Skip/Take returns fewer bytes without
            // error if the array ends early, and an unknown kind yields a null Value.
            var vsPos = pos + StmXParameterHeader.HeaderSize;
            if (state == PARAM_DATA_TYPE.PARAM_BLB_t)
            {
                ushort shift = BitConverter.ToUInt16(data, vsPos);
                ushort len = BitConverter.ToUInt16(data, vsPos + 2);

                return new StmXParameterContainer(header, value: null, shift, len, isBlob: true);
            }
            else if (state == PARAM_DATA_TYPE.PARAM_8_t)
                return new StmXParameterContainer(header, data.Skip(vsPos).Take(1).ToArray());
            else if (state == PARAM_DATA_TYPE.PARAM_16_t)
                return new StmXParameterContainer(header, data.Skip(vsPos).Take(2).ToArray());
            else if (state == PARAM_DATA_TYPE.PARAM_32_t)
                return new StmXParameterContainer(header, data.Skip(vsPos).Take(4).ToArray());
            else if (state == PARAM_DATA_TYPE.PARAM_64_t)
                return new StmXParameterContainer(header, data.Skip(vsPos).Take(8).ToArray());
            else
                return new StmXParameterContainer(header, null);
        }

        private StmXParameterContainer(StmXParameterHeader header, byte[] value = null, ushort shift = 0, ushort len = 0, bool isBlob = false)
        {
            Header = header;
            Value = value;
            Shift = shift;
            Len = len;
            IsBlob = isBlob;
        }

        public byte[] ToByteArray()
        {
            var data = new List<byte>(Header.ToByteArray());
            if (IsBlob)
            {
                data.AddRange(BitConverter.GetBytes(Shift));
                data.AddRange(BitConverter.GetBytes(Len));
            }
            else
            {
                // A null Value, as from an unknown kind, writes only the header.
                data.AddRange(Value ?? new byte[0]);
            }

            return data.ToArray();
        }
    }
}
