/*
 * Gives each car family a short code. The codes run without gaps from 0x00 to 0x20 (32), and no
 * member marks the end or count. A short cast into this type is not checked by the language, so a
 * number above 0x20 gives an unnamed value; Enum.IsDefined can test for that.
 */
namespace Author.GlobalConf
{
    public enum CAR_FAMILY_TYPE : short
    {
        /// <summary>
        /// Zero is the default value of this type, so an unset field reads as CAR_FAMILY_NA.
        /// </summary>
        CAR_FAMILY_NA = 0x00000000,
        CAR_FAMILY_BMW = 0x00000001,
        CAR_FAMILY_DATSUN = 0x00000002,
        CAR_FAMILY_FIAT = 0x00000003,
        CAR_FAMILY_FORD = 0x00000004,
        CAR_FAMILY_GM = 0x00000005,
        CAR_FAMILY_HAVAL = 0x00000006,
        CAR_FAMILY_HONDA = 0x00000007,
        CAR_FAMILY_INFINITI = 0x00000008,
        CAR_FAMILY_JEEP = 0x00000009,
        CAR_FAMILY_KH = 0x0000000A,
        CAR_FAMILY_LADA = 0x0000000B,
        CAR_FAMILY_LR = 0x0000000C,
        CAR_FAMILY_MAZDA = 0x0000000D,
        CAR_FAMILY_MERC = 0x0000000E,
        CAR_FAMILY_MITSU = 0x0000000F,
        CAR_FAMILY_NISSAN = 0x00000010,
        CAR_FAMILY_PC = 0x00000011,
        CAR_FAMILY_SCANIA = 0x00000012,
        CAR_FAMILY_SUBARU = 0x00000013,
        CAR_FAMILY_SUZUKI = 0x00000014,
        CAR_FAMILY_TB = 0x00000015,
        CAR_FAMILY_TL = 0x00000016,
        CAR_FAMILY_UAZ = 0x00000017,
        CAR_FAMILY_VAG = 0x00000018,
        CAR_FAMILY_VOLVO = 0x00000019,
        CAR_FAMILY_CHERY = 0x0000001A,
        CAR_FAMILY_GEELY = 0x0000001B,
        CAR_FAMILY_TESLA = 0x0000001C,
        CAR_FAMILY_MCLAREN = 0x0000001D,
        CAR_FAMILY_DAF = 0x0000001E,
        CAR_FAMILY_IVECO = 0x0000001F,
        /// <summary>
        /// 0x20 is 32, the highest code defined here.
        /// </summary>
        CAR_FAMILY_EXEED = 0x00000020,
    }
}
