/*
 * Codes 0 to 3; ALL_DISCONNECT, at zero, is what an unset field holds.
 */
namespace Author.GlobalConf
{
    public enum CMD_NRF_ID_TAG_AUTH_TYPE : short
    {
        CMD_NRF_ID_TAG_AUTH_ALL_DISCONNECT = 0x00000000,
        CMD_NRF_ID_TAG_AUTH_ON = 0x00000001,
        CMD_NRF_ID_TAG_AUTH_LOWPOWER = 0x00000002,
        CMD_NRF_ID_TAG_AUTH_DISCONNECT = 0x00000003,
    }
}
