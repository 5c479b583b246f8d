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
        // Names the device protocol of DORNEVAN.Bussiness uses
        OPEN = CMD_FS_ID_OPEN,
        CMD_FILE_CLOSE = CMD_FS_ID_CLOSE,
        READ = CMD_FS_ID_READ,
        WRITE = CMD_FS_ID_WRITE,
        CMD_FILE_WRITE = CMD_FS_ID_WRITE,
        FlpWrite = CMD_FS_ID_WRITE,
        CMD_FS_ID_3_FWRITE = CMD_FS_ID_WRITE,
        CMD_FS_FORMAT = 0x00000004,
        CMD_FS_REMFILE = 0x00000005,
        CMD_FS_FINDFIRST = 0x00000006,
        CMD_FS_FINDNEXT = 0x00000007,
    }
}
