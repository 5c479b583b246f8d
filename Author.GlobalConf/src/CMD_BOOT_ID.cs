namespace Author.GlobalConf
{
    /// <summary>
    /// Command codes used inside the BOOT group of CMD_GROUP_ID.
    /// </summary>
    public enum CMD_BOOT_ID : short
    {
        CMD_BOOT_ID_MODE = 0x00000000,
        CMD_BOOT_ID_FLASH = 0x00000001,
        CMD_BOOT_ID_RESET = 0x00000002,
        // Names the device protocol of DORNEVAN.Bussiness uses
        CMD_BOOT_ID_GET_STATUS = CMD_BOOT_ID_MODE,
        SET_BOOTLOADER_MODE = CMD_BOOT_ID_MODE,
        FLASH = CMD_BOOT_ID_FLASH,
    }
}
