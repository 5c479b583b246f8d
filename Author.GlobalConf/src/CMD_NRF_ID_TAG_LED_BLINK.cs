/*
 * Codes 1 to 4 go green then red, each short then long. NA, at zero, is the default value.
 */
namespace Author.GlobalConf
{
    public enum CMD_NRF_ID_TAG_LED_BLINK : short
    {
        CMD_NRF_ID_TAG_LED_BLINK_NA = 0x00000000,
        CMD_NRF_ID_TAG_LED_BLINK_GREEN_SHORT = 0x00000001,
        CMD_NRF_ID_TAG_LED_BLINK_GREEN_LONG = 0x00000002,
        CMD_NRF_ID_TAG_LED_BLINK_RED_SHORT = 0x00000003,
        CMD_NRF_ID_TAG_LED_BLINK_RED_LONG = 0x00000004,
    }
}
