/*
 * NA is at zero, so a default-initialized value reads as NA, not as a press kind.
 */
namespace Author.GlobalConf
{
    public enum CMD_NRF_ID_TAG_BTN_PRESS : short
    {
        CMD_NRF_ID_TAG_BTN_PRESS_NA = 0x00000000,
        CMD_NRF_ID_TAG_BTN_PRESS_SHORT = 0x00000001,
        CMD_NRF_ID_TAG_BTN_PRESS_LONG = 0x00000002,
        CMD_NRF_ID_TAG_BTN_PRESS_SDBL = 0x00000003,
    }
}
