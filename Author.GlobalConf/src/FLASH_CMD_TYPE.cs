namespace Author.GlobalConf
{
    /// <summary>
    /// Flash operations, in the order erase, program, check.
    /// </summary>
    public enum FLASH_CMD_TYPE : short
    {
        FLASH_CMD_ERASE = 0x00000000,
        FLASH_CMD_PROGRAM = 0x00000001,
        FLASH_CMD_CHECK = 0x00000002,
        /// <summary>
        /// Number of operations (3).
        /// </summary>
        FLASH_CMD_CNT = 0x00000003,
        // Names the device protocol of DORNEVAN.Bussiness uses
        ERASE = FLASH_CMD_ERASE,
        WRITE = FLASH_CMD_PROGRAM,
        WRITE_CRC = FLASH_CMD_CHECK,
    }
}
