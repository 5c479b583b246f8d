namespace Author.GlobalConf
{
    /// <summary>
    /// Command status codes. 0 (NA) means not set.
    /// </summary>
    public enum CMD_STATUS : short
    {
        CMD_STATUS_NA = 0x00000000,
        CMD_STATUS_RUN = 0x00000001,
        CMD_STATUS_STOP = 0x00000002,
        CMD_STATUS_WAIT = 0x00000003,
        CMD_STATUS_ERR = 0x00000004,
    }
}
