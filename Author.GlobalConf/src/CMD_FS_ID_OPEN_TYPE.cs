namespace Author.GlobalConf
{
    /// <summary>
    /// Result of an open. 0 means OK, so a default value reads as success.
    /// </summary>
    public enum CMD_FS_ID_OPEN_TYPE : byte
    {
        CMD_FS_ID_OPEN_OK = 0x00000000,
        CMD_FS_ID_OPEN_ERR = 0x00000001,
        // Names the device protocol of DORNEVAN.Bussiness uses
        OK = CMD_FS_ID_OPEN_OK,
        ERROR = CMD_FS_ID_OPEN_ERR,
    }
}
