namespace Author.GlobalConf
{
    /// <summary>
    /// Selects what a parameter reset covers.
    /// </summary>
    public enum CMD_ID_PARAM_RES : short
    {
        CMD_ID_PARAM_RES_USER = 0x00000000,
        CMD_ID_PARAM_RES_ALL = 0x00000001,
        CMD_ID_PARAM_RES_PIN = 0x00000002,
        CMD_ID_PARAM_RES_SECRET = 0x00000003,
        /// <summary>
        /// Number of reset kinds (4).
        /// </summary>
        CMD_ID_PARAM_RES_CNT = 0x00000004,
        // Names the device protocol of DORNEVAN.Bussiness uses
        CMD_ID_PARAMS_FW = CMD_ID_PARAM_RES_USER,
        CMD_ID_PARAMS_ALL = CMD_ID_PARAM_RES_ALL,
    }
}
