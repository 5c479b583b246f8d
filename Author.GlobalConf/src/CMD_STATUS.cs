namespace Author.GlobalConf
{
    /// <summary>
    /// Command status codes. 0 (NA) means not set.
    /// </summary>
    public enum CMD_STATUS : byte
    {
        CMD_STATUS_NA = 0x00000000,
        CMD_STATUS_RUN = 0x00000001,
        CMD_STATUS_STOP = 0x00000002,
        CMD_STATUS_WAIT = 0x00000003,
        CMD_STATUS_ERR = 0x00000004,
        // Names the device protocol of DORNEVAN.Bussiness uses: requests (RUN = start) and answers (NA = not supported, RUN = running, STOP = done, WAIT = paused, ERR = error)
        START = CMD_STATUS_RUN,
        CMD_STATUS_REQUEST = CMD_STATUS_RUN,
        CMD_STATUS_1_START = CMD_STATUS_RUN,
        csAllowed = CMD_STATUS_RUN,
        RUNNING = CMD_STATUS_RUN,
        CMD_ST_PROCESS = CMD_STATUS_RUN,
        STOP = CMD_STATUS_STOP,
        OK = CMD_STATUS_STOP,
        csForbidden = CMD_STATUS_STOP,
        CMD_READY = CMD_STATUS_STOP,
        CMD_ST_DONE = CMD_STATUS_STOP,
        PAUSED = CMD_STATUS_WAIT,
        CMD_CANCELED = CMD_STATUS_WAIT,
        CMD_ST_PAUSE = CMD_STATUS_WAIT,
        ERROR = CMD_STATUS_ERR,
        CMD_ERROR = CMD_STATUS_ERR,
        CMD_STATUS_ERROR = CMD_STATUS_ERR,
        CMD_ST_ERR = CMD_STATUS_ERR,
        NOT_SUPPORTED = CMD_STATUS_NA,
        CMD_UNSUPPORTED = CMD_STATUS_NA,
        CMD_STATUS_ERR_NOT_SUPPORT = CMD_STATUS_NA,
        CMD_STATUS_0_OFF = CMD_STATUS_NA,
        CMD_ST_START = CMD_STATUS_NA,
    }
}
