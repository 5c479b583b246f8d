namespace Author.GlobalConf
{
    /// <summary>
    /// Result of a close. 0 means OK, so a default value reads as success.
    /// </summary>
    public enum CMD_FS_ID_CLOSE_TYPE : byte
    {
        CMD_FS_ID_CLOSE_OK = 0x00000000,
        CMD_FS_ID_CLOSE_ERR = 0x00000001,
        // Names the device protocol of DORNEVAN.Bussiness uses
        OK = CMD_FS_ID_CLOSE_OK,
        ERROR = CMD_FS_ID_CLOSE_ERR,
    }
}
