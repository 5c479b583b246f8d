namespace Author.GlobalConf
{
    /// <summary>
    /// Command codes used inside the FS group of CMD_GROUP_ID.
    /// </summary>
    public enum CMD_FS_ID : short
    {
        CMD_FS_ID_OPEN = 0x00000000,
        CMD_FS_ID_CLOSE = 0x00000001,
        CMD_FS_ID_READ = 0x00000002,
        CMD_FS_ID_WRITE = 0x00000003,
    }
}
