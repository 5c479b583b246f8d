/*
 * The only member, SECURE, is at zero and is also the default value.
 */
namespace Author.GlobalConf
{
    public enum CMD_SECURE_ID : short
    {
        CMD_SECURE_ID_SECURE = 0x00000000,
    }
}
