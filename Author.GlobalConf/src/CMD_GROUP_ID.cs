namespace Author.GlobalConf
{
    /// <summary>
    /// Top-level command groups. The *_ID enums that follow hold the commands within each group.
    /// </summary>
    public enum CMD_GROUP_ID : byte
    {
        CMD_GROUP_ID_PARAM = 0x00000000,
        CMD_GROUP_ID_CAN_CTL = 0x00000001,
        CMD_GROUP_ID_NRF = 0x00000002,
        CMD_GROUP_ID_STM = 0x00000003,
        CMD_GROUP_ID_FS = 0x00000004,
        CMD_GROUP_ID_PAIR = 0x00000005,
        CMD_GROUP_ID_SECURE = 0x00000006,
        CMD_GROUP_ID_INOUT = 0x00000007,
        CMD_GROUP_ID_BOOT = 0x00000008,
        CMD_GROUP_ID_SENSOR = 0x00000009,
        /// <summary>
        /// Number of groups (10). Any new group must go just above this entry.
        /// </summary>
        CMD_GROUP_ID_CNT = 0x0000000A,
        // Names the device protocol of DORNEVAN.Bussiness uses
        DEBUG = CMD_GROUP_ID_PARAM,
        NRF = CMD_GROUP_ID_NRF,
        CMD_GRP_NRF = CMD_GROUP_ID_NRF,
        CMD_GR_NRF = CMD_GROUP_ID_NRF,
        STM = CMD_GROUP_ID_STM,
        CMD_GROUP2_STM = CMD_GROUP_ID_STM,
        CMD_GR_STM = CMD_GROUP_ID_STM,
        STMCOMMAND = CMD_GROUP_ID_STM,
        cgSTM = CMD_GROUP_ID_STM,
        FS = CMD_GROUP_ID_FS,
        CMD_GRP_FS = CMD_GROUP_ID_FS,
        CMD_GROUP3_FS = CMD_GROUP_ID_FS,
        cgFile = CMD_GROUP_ID_FS,
        BOOT = CMD_GROUP_ID_BOOT,
        CMD_GROUP_ID_WORK = CMD_GROUP_ID_BOOT,
        SYSTEM = CMD_GROUP_ID_BOOT,
        FLASHING = CMD_GROUP_ID_BOOT,
        CMD_GROUP_FLASH_MEMORY = CMD_GROUP_ID_BOOT,
    }
}
