/*
 * Modes are short codes 1 to 5. NA, at zero, is the default value.
 */
namespace Author.GlobalConf
{
    public enum CURR_MODE_TYPE : short
    {
        CURR_MODE_NA = 0x00000000,
        CURR_MODE_VOLTMETER = 0x00000001,
        CURR_MODE_OSCILLOSCOPE = 0x00000002,
        CURR_MODE_PULSE_GEN = 0x00000003,
        CURR_MODE_BUS_DETECT = 0x00000004,
        CURR_MODE_SETTINGS = 0x00000005,
    }
}
