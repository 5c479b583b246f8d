namespace Author.GlobalConf
{
    /// <summary>
    /// Wire command codes, one byte each. Entries are not in numeric order: 0x78 comes before 0x75.
    /// </summary>
    public enum COMMAND_CODE_TYPE : byte
    {
        CMD_CODE_GETVERSION = 0x01, // Get module firmware version
        CMD_CODE_GETDESCRIPTION = 0x02, // Get module hardware information
        CMD_CODE_GETFIRMWAREINFO = 0x03, // Get module firmware  information
        CMD_CODE_GETMANUFACTORYINFO = 0x04, // Get module hardware information required by factory
        CMD_CODE_GETSTATE = 0x05, // Get module state
        CMD_CODE_JUMPTOBOOTLOADER = 0x10, // Request module reboot in bootloader mode
        CMD_CODE_ERASEFLASH = 0x11, // Erase module flash
        CMD_CODE_WRITEFLASH = 0x12, // Write data to module flash
        CMD_CODE_WRITECRC = 0x13, // Write CRC to module EEPROM
        CMD_CODE_CHECKCRC = 0x14, // Check CRC
        CMD_CODE_FULLRESET = 0x15, // Request module full reset
        CMD_CODE_STMRESET = 0x16, // Request module STM reset
        CMD_CODE_SETPROTOCOLVERSION = 0x17, // Set protocol version
        CMD_CODE_READSECTION = 0x18, // Read section
        CMD_CODE_WRITESECTION = 0x19, // Write section
        CMD_CODE_ENABLETAGFLASHINGMODE = 0x1a, // Enable tag flashing mode		

        CMD_CODE_ENABLERADIO = 0x20, // Enable radio
        CMD_CODE_GETTAGSTATE = 0x21, // Get tags state
        CMD_CODE_MODECHANGED = 0x22, // Mode changed
        CMD_CODE_REMOVEALLTAGS = 0x23, // Remove all phone tags
        CMD_CODE_IGNITIONSTATECHANGED = 0x24, // Ignition state changed
        CMD_CODE_REMOVEALLHARDWARETAGS = 0x25, // Remove all hardware tags
        CMD_CODE_GETTAGSLOWPOWER = 0x26, // Set low power to connected tags
        CMD_CODE_GETTAGSCOUNT = 0x27, // Get current tags count

        /// <summary>
        /// 0x40 is still taken, so do not reuse it for a new code.
        /// </summary>
        CMD_CODE_GETENGINEBLOCK = 0x40,              // Не используется
        CMD_CODE_GETNRFSTATE = 0x55, // Get NRF state
        CMD_CODE_DISCONNECT = 0x57, // Disconnect BLE connections

        CMD_CODE_SETRADIOPOWER = 0x60, // Set current radio power
        CMD_CODE_GETRADIOPOWER = 0x61, // Get current radio power

        CMD_CODE_GETCARID = 0x62, // Get car ID

        CMD_CODE_GETSERVICEMODE = 0x70, // Get service mode
        CMD_CODE_SETSERVICEMODE = 0x71, // Set service mode

        CMD_CODE_GETADDITIONALFUNCTION = 0x72, // Get additional function stat
        CMD_CODE_SETADDITIONALFUNCTION = 0x73, // Set additional function stat

        CMD_CODE_AUTHORIZE = 0x74, // Authorize command

        CMD_CODE_GETCARSTATUS = 0x78,   //  Получить состояние автомобиля

        CMD_CODE_SET_PARAM = 0x75,                           // Установка параметра
        CMD_CODE_GET_PARAM = 0x76,                           // Получение параметра
        /// <summary>
        /// SET_EVENT and SET_CMD share 0x77. Enum.ToString and Enum.GetName may return either name
        /// for that value, so compare by value, never by name.
        /// </summary>
        CMD_CODE_SET_EVENT = 0x77,                           // Cобытия от систем автозапуска
        CMD_CODE_SET_CMD = 0x77,                            // Команда от систем автозапуска
        CMD_CODE_GET_STATE = 0x79,                            // Запрос текущего состояния от тегов 

        /// <summary>
        /// Each answer is its request with bit 7 set, for example 0x30 | 0x80 = 0xb0. Keep this
        /// pairing when adding requests.
        /// </summary>
        CMD_CODE_SET_PARAM_REQ = 0x30,                           // Установка параметра, запрос
        CMD_CODE_SET_PARAM_ANS = 0xb0,                           // Установка параметра, ответ
        CMD_CODE_GET_PARAM_REQ = 0x31,                           // Получение параметра, запрос
        CMD_CODE_GET_PARAM_ANS = 0xb1,                           // Получение параметра, ответ
        CMD_CODE_SET_STATUS_REQ = 0x32,                           // Установка состояния, запрос
        CMD_CODE_SET_STATUS_ANS = 0xb2,                           // Установка состояния, ответ
        CMD_CODE_GET_STATUS_REQ = 0x33,                           // Запрос состояния, запрос
        CMD_CODE_GET_STATUS_ANS = 0xb3,                           // Запрос состояния, ответ
        CMD_CODE_RUN_COMMAND_REQ = 0x34,                           // Выполнить команду, запрос
        CMD_CODE_RUN_COMMAND_ANS = 0xb4,                           // Выполнить команду, ответ
        /// <summary>
        /// EVENT has no answer code; 0xb5 stays free.
        /// </summary>
        CMD_CODE_EVENT = 0x35,                           // Событие
        // Names the device protocol code of DORNEVAN.Bussiness uses
        GET_PARAM_COMMAND = CMD_CODE_GET_PARAM,
        GET_FW_VERSION = CMD_CODE_GETVERSION,
        GET_DESCR_NAME = CMD_CODE_GETDESCRIPTION,
        CFG_DEV_STATS = CMD_CODE_GETMANUFACTORYINFO,
        GET_STM_STATE = CMD_CODE_GETSTATE,
        IN_RESET = CMD_CODE_JUMPTOBOOTLOADER,
        FLASH_ERASE = CMD_CODE_ERASEFLASH,
        FLASH_WRITE = CMD_CODE_WRITEFLASH,
        SET_UO_CRC = CMD_CODE_WRITECRC,
        NRF_FULL_RESET = CMD_CODE_FULLRESET,
        Reboot = CMD_CODE_STMRESET,
        VERSION_SEL = CMD_CODE_SETPROTOCOLVERSION,
        SetMode = CMD_CODE_MODECHANGED,
        CFG_PAIR_DELETE_ALL_MT = CMD_CODE_REMOVEALLTAGS,
        CFG_PAIR_DELETE_ALL = CMD_CODE_REMOVEALLHARDWARETAGS,
        GET_NRF_STATUS = CMD_CODE_GETNRFSTATE,
        RemoveAllSirens = 0x28,
        RemoveAllReleys = 0x29,
        D48 = CMD_CODE_SET_PARAM_REQ,
        D49 = CMD_CODE_GET_PARAM_REQ,
        D176 = CMD_CODE_SET_PARAM_ANS,
        D177 = CMD_CODE_GET_PARAM_ANS,
        CMD_CODE_RUN_COMMAND_CALL = CMD_CODE_RUN_COMMAND_REQ,
        cmFLP_WRITE = CMD_CODE_RUN_COMMAND_REQ,
        UTRC3_COMMAND_HEADER_16b = CMD_CODE_RUN_COMMAND_REQ,
        CMD_CODE_COMMAND_EVENT = CMD_CODE_EVENT,
        CMD_EVENT = CMD_CODE_EVENT,
        };
}
