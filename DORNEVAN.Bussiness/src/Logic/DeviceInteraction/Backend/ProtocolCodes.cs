namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

// Codes of UIMP 2.0 commands that Author.GlobalConf has no enum for. Answer codes are one byte, the
// first after the reply header. The device stand-in uses these values (README, "Device protocol").

/// <summary>
/// STM button commands (ignore-button learning, alternative service button): the run state of a
/// learning, the answers to its start/stop/clear, and the arguments sent with them.
/// </summary>
internal enum CMD_STM_ID_BTNS : byte
{
    // learning run states (the CMD_STATUS codes: NA, RUN, STOP, WAIT, ERR)
    CMD_ST_IN_BTN_START = 0,
    CMD_ST_IN_BTN_PROCESS = 1,
    CMD_ST_IN_BTN_DONE = 2,
    CMD_ST_IN_BTN_PAUSE = 3,
    CMD_ST_IN_BTN_ERR = 4,
    // command answers
    NOT_SUPPORTED = CMD_ST_IN_BTN_START,
    DELETE = CMD_ST_IN_BTN_START,
    RUNNING = CMD_ST_IN_BTN_PROCESS,
    RESET = CMD_ST_IN_BTN_DONE,
    ERR = CMD_ST_IN_BTN_ERR,
    ERROR = CMD_ST_IN_BTN_ERR,
    OK = 5,
    CLEAR = 6,
    // button mode (answers to a clear)
    CMD_BTNS_MODE_UNSUPPORTED = CMD_ST_IN_BTN_START,
    CMD_BTNS_MODE_BUSY = CMD_ST_IN_BTN_PROCESS,
    CMD_BTNS_MODE_NOT_RDY = CMD_ST_IN_BTN_PAUSE,
    CMD_BTNS_MODE_ERROR = CMD_ST_IN_BTN_ERR,
    CMD_BTNS_MODE_CLR = CLEAR,
    CMD_BTNS_MODE_INACTIVE = 7,
    CMD_BTNS_MODE_READY = 8,
    // arguments: start a learning run; no button selected (all buttons)
    CMD_STM_ID_BTNS_START = CMD_ST_IN_BTN_START,
    CMD_STM_ID_BTN_NONE = CMD_ST_IN_BTN_START,
}

/// <summary>
/// File system commands (group FS): status byte of the answer.
/// </summary>
internal enum CMD_FS_ID_ANS : byte
{
    OK = 0,
    BUSY = 1,
    EBUSY = BUSY,
    ERR = 2,
    EFORBID = 3,
    INTERNAL_ERROR = 4,
    NOT_SUPPORTED = 5,
}

/// <summary>
/// STM reboot (UIMP 2.1): 0 = rebooting; 254 = refused while the engine runs; 255 = refused in this mode.
/// </summary>
internal enum CMD_STM_ID_REBOOT_ANS : byte
{
    REBOOT_STM_ANS_READY = 0,
}

/// <summary>
/// Flashing commands of UIMP 2.1 (group BOOT; the ids follow those of CMD_BOOT_ID).
/// </summary>
internal enum CMD_FLASH_ID : short
{
    ERASE = 3,
    CMD_FLASH_WRITE_MEMORY = 4,
    CALC_CRC_2_1 = 5,
}

/// <summary>
/// Value of the custom-description parameter of the NRF.
/// </summary>
internal enum DESC_TYPE : byte
{
    DESC_ENABLED = 1,
}

/// <summary>
/// Answer byte of the SOS (alarm) button training (success, fail, pending, timeout); the session
/// reads no particular value of it.
/// </summary>
internal enum CMD_ID_SOS_ALERT_SUCCESS_FAIL_PENDING_AND_TIMEOUT : byte
{
}
