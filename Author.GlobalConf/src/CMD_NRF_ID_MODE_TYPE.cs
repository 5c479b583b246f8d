namespace Author.GlobalConf
{
    /// <summary>
    /// Modes set with CMD_NRF_ID_MODE. 0 is NORMAL, so a default value selects normal mode.
    /// </summary>
    public enum CMD_NRF_ID_MODE_TYPE : short
    {
        CMD_NRF_ID_MODE_NORMAL = 0x00000000,
        CMD_NRF_ID_MODE_OPEN = 0x00000001,
        CMD_NRF_ID_MODE_ADD_SMARTPHONE = 0x00000002,
        CMD_NRF_ID_MODE_ADD_TAG_BONDING = 0x00000003,
        CMD_NRF_ID_MODE_BOOT_BLE = 0x00000004,
        CMD_NRF_ID_MODE_RADIO_OFF = 0x00000005,
        CMD_NRF_ID_MODE_BOOT_UART = 0x00000006,
        CMD_NRF_ID_MODE_SINGLE = 0x00000007,
        // Names the device protocol of DORNEVAN.Bussiness uses
        NRF_APPLICATION = CMD_NRF_ID_MODE_NORMAL,
        ID_NRF_APP = CMD_NRF_ID_MODE_NORMAL,
        ModeSlaveBlockedSystem = CMD_NRF_ID_MODE_NORMAL,
        NRF_APPLICATION_TO_BOOTLOADER = CMD_NRF_ID_MODE_BOOT_BLE,
        ID_NRF_APP_BOOTLOADER = CMD_NRF_ID_MODE_BOOT_BLE,
        ModeSlaveNoConnectionBootloader = CMD_NRF_ID_MODE_BOOT_BLE,
        // Names DORNEVAN.Bussiness's Frontend handlers use
        DFU = CMD_NRF_ID_MODE_BOOT_BLE,
        ENTER_BOOTLOADER_BLE = CMD_NRF_ID_MODE_BOOT_BLE,
        OPEN = CMD_NRF_ID_MODE_OPEN,
        SINGLE = CMD_NRF_ID_MODE_SINGLE,
        SIMPLE = CMD_NRF_ID_MODE_SINGLE,
        FSET = CMD_NRF_ID_MODE_NORMAL,
        completed_last_try = CMD_NRF_ID_MODE_SINGLE,
    }
}
