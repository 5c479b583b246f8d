/*
 * NA is 0xFF, so the default value 0 names no member.
 */
namespace Author.GlobalConf
{
    public enum CAR_MOVE_TYPE : short
    {
        CAR_MOVE_START = 0x00000001,
        CAR_MOVE_STOP = 0x00000002,
        CAR_MOVE_NA = 0x000000FF,
    }
}
