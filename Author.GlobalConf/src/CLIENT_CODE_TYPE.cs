namespace Author.GlobalConf
{
    /// <summary>
    /// Client codes, stored as short. 0 is BROADCAST, so an unset field means broadcast.
    /// </summary>
    public enum CLIENT_CODE_TYPE : short
    {
        CLIENT_CODE_BROADCAST = 0x00000000,
        CLIENT_CODE_CAN_SUBSYSTEM = 0x00000001,
        CLIENT_CODE_BLE_SUBSYSTEM = 0x00000002,
        CLIENT_CODE_EXTERNAL_SOFT = 0x00000003,
        CLIENT_CODE_RELAY = 0x00000004,
        CLIENT_CODE_BLE_TAG = 0x00000005,
        CLIENT_CODE_BLE_PHONE = 0x00000006,
        CLIENT_CODE_MOBILE_SOFT = 0x00000007,
        CLIENT_CODE_HL = 0x00000008,
        CLIENT_CODE_TOR = 0x00000009,
        CLIENT_CODE_KLB = 0x0000000A,
        CLIENT_CODE_ASTRT = 0x0000000B,
        CLIENT_CODE_GSM = 0x0000000C,
        CLIENT_CODE_IMMO = 0x0000000D,
        CLIENT_CODE_IMMO_SUB = 0x0000000E,
        CLIENT_CODE_ZVENO = 0x0000000F,
        CLIENT_CODE_BLE_SIREN = 0x00000010,
        /// <summary>
        /// One past the last client code (0x11 = 17). Add new codes just above this entry.
        /// </summary>
        CLIENT_CODE_CNT = 0x00000011,
        // Names the device protocol of DORNEVAN.Bussiness uses: this program
        SOURCE_CODE_PC = CLIENT_CODE_EXTERNAL_SOFT,
        HOST_APP = CLIENT_CODE_EXTERNAL_SOFT,
        D3 = CLIENT_CODE_EXTERNAL_SOFT,
        PC = CLIENT_CODE_EXTERNAL_SOFT,
        IGLA = CLIENT_CODE_CAN_SUBSYSTEM,
        GSM_GPRS = CLIENT_CODE_GSM,
        BROADCAST = CLIENT_CODE_BROADCAST,
        CLOUD = 0x00000012,
        VTM03 = 0x00000013,
        IGLA_ETH = 0x00000014,
    }
}
