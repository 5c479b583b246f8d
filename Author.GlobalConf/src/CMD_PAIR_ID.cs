/*
 * BONDING is at zero, so it is this type's default value.
 */
namespace Author.GlobalConf
{
    public enum CMD_PAIR_ID : short
    {
        CMD_PAIR_ID_BONDING = 0x00000000,
        CMD_PAIR_ID_PAIR = 0x00000001,
        CMD_PAIR_ID_UNPAIR = 0x00000002,
    }
}
