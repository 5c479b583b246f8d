/*
 * Describes the 16-bit header that precedes each settings record. The BitFieldInfo attributes
 * place Id in bits 0 to 10, SecureFlag in bits 11 and 12, and State in bits 13 to 15.
 */
using System;

namespace IglaLib.Stm.SettingsRev2
{
    [BitFieldNumberOfBits(16)]
    public sealed class SettingsHeader : IBitField
    {
        internal const int HEADER_FIELD_LEN_ID = 11;
        internal const int HEADER_FIELD_LEN_SECURE = 2;
        internal const int HEADER_FIELD_LEN_STATE = 3;

        internal const int HEADER_FIELD_POS_ID = 0;
        internal const int HEADER_FIELD_POS_SECURE = 11;
        internal const int HEADER_FIELD_POS_STATE = 13;

        [BitFieldInfo(HEADER_FIELD_POS_ID, HEADER_FIELD_LEN_ID)]
        public byte Id { get; set; }
        [BitFieldInfo(HEADER_FIELD_POS_SECURE, HEADER_FIELD_LEN_SECURE)]
        public byte SecureFlag { get; set; }
        [BitFieldInfo(HEADER_FIELD_POS_STATE, HEADER_FIELD_LEN_STATE)]
        public byte State { get; set; }

        public SettingsHeader(SettingsId id, SettingsSecureFlag secureFlag, SettingsState state)
        {
            Id = (byte)id;
            SecureFlag = (byte)secureFlag;
            State = (byte)state;
        }

        public byte[] toByteArray()
        {
            // The IBitField value is cut to 16 bits and returned as two bytes in host order. By
            // the declared positions, Id 1, SecureFlag 1 and State 2 pack as 1 + (1 << 11) + (2 <<
            // 13) = 0x4801.
            ushort value = (ushort)this.ToUInt64();
            return BitConverter.GetBytes(value);
        }
    }
}
