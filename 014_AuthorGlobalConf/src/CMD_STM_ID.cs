namespace Author.GlobalConf
{
    /// <summary>
    /// Commands in the STM group.
    /// </summary>
    public enum CMD_STM_ID : short
    {
        CMD_STM_ID_REBOOT = 0x00000000,
        CMD_STM_ID_ASTRT_LEARN = 0x00000001,
        CMD_STM_ID_ADD_IGNORE_BTNS = 0x00000002,
        CMD_STM_ID_DEFAULT_SETT = 0x00000003,
        CMD_STM_ID_ALARM_BTN_LEARN = 0x00000004,
        CMD_STM_ID_USER_WARNING_BTN_LEARN = 0x00000005,
    }
}
