/*
 * Lists the values that can be requested as short codes. CAN_VAL_NA sits at zero, which is also
 * the default value of this type.
 */
namespace Author.GlobalConf
{
    public enum CAN_VAL : short
    {
        CAN_VAL_NA = 0x00000000,
        CAN_VAL_RPM = 0x00000001,
        CAN_VAL_SPEED = 0x00000002,
        CAN_VAL_FUEL_LEVEL_L = 0x00000003,
        CAN_VAL_FUEL_LEVEL_P = 0x00000004,
        CAN_VAL_ALL_DISTANCE = 0x00000005,
        CAN_VAL_OUTSIDE_TEMP = 0x00000006,
        CAN_VAL_INSIDE_TEMP = 0x00000007,
        CAN_VAL_ENGINE_TEMP = 0x00000008,
        /// <summary>
        /// Its value, 9, equals the number of members above it (codes 0 through 8).
        /// </summary>
        CAN_VAL_CNT = 0x00000009,
    }
}
