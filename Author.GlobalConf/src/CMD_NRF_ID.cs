namespace Author.GlobalConf
{
    /// <summary>
    /// Commands in the NRF group. MODE takes a CMD_NRF_ID_MODE_TYPE value as its argument.
    /// </summary>
    public enum CMD_NRF_ID : short
    {
        CMD_NRF_ID_TAG_AUTH = 0x00000000,
        CMD_NRF_ID_REMOVE_ALL_PHONE = 0x00000001,
        CMD_NRF_ID_REMOVE_ALL_TAGS = 0x00000002,
        CMD_NRF_ID_MODE = 0x00000003,
        CMD_NRF_ID_TAG_BTN = 0x00000004,
        CMD_NRF_ID_TAG_LED = 0x00000005,
        CMD_NRF_ID_DEFAULT_SETT = 0x00000006,
        // Names the device protocol of DORNEVAN.Bussiness uses
        PHONE_CLEAR = CMD_NRF_ID_REMOVE_ALL_PHONE,
        DEVICES_CLEAR = CMD_NRF_ID_REMOVE_ALL_TAGS,
        MODE_CH = CMD_NRF_ID_MODE,
        CMD_NRF_GET_STATE = CMD_NRF_ID_MODE,
        CMD_RESET_NRF_SETTINGS = CMD_NRF_ID_DEFAULT_SETT,
        SIREN_CLEAR = 0x00000007,
        RELAY_CLEAR = 0x00000008,
    }
}
