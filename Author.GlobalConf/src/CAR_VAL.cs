/*
 * RPM and SPEED have the same codes, 1 and 2, as in CAN_VAL.
 */
namespace Author.GlobalConf
{
    public enum CAR_VAL : short
    {
        CAR_VAL_NA = 0x00000000,
        CAR_VAL_RPM = 0x00000001,
        CAR_VAL_SPEED = 0x00000002,
        CAR_VAL_CNT = 0x00000003,
    }
}
