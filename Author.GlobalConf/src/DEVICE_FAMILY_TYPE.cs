/*
 * Device families are codes 0 to 6. CNT, at 7, equals the number of members above it.
 */
namespace Author.GlobalConf
{
    public enum DEVICE_FAMILY_TYPE : short
    {
        DEVICE_FAMILY_NA = 0x00000000,
        DEVICE_FAMILY_IGLA = 0x00000001,
        DEVICE_FAMILY_KLB = 0x00000002,
        DEVICE_FAMILY_CMFRT = 0x00000003,
        DEVICE_FAMILY_ASTRT = 0x00000004,
        DEVICE_FAMILY_COMPASS = 0x00000005,
        /// <summary>
        /// IGLA_X takes 6, after COMPASS, rather than the code next to IGLA.
        /// </summary>
        DEVICE_FAMILY_IGLA_X = 0x00000006,
        DEVICE_FAMILY_CNT = 0x00000007,
    }

}
