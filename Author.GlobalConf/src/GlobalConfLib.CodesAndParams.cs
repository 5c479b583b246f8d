using System.Linq;

namespace Author.GlobalConf
{
    //  Package is intended for:
    //      - decouple app from preprocessor
    //      - decompose monolite

    //  Example:
    //      t1          --- TYPE_ID_STATE
    //      id2         --- &PARAM_ID_SERVICE_MODE
    //      id1         --- &PARAM_ID_PIN
    //      value1      --- 1234
    //      id          --- 0

    public enum ALT_SERV_SIG_TYPE
    {
        /// <summary>
        /// No base type is given, so this enum is int.
        /// </summary>
        ALT_SERV_SIG_NA = 0,
        ALT_SERV_SIG_AUTH = 1,
        ALT_SERV_SIG_STARTER = 2,
        ALT_SERV_SIG_UNLOCK_SPECIAL = 3,
    }
    public enum GYRO_ALARM_HANDLE_TYPE
    {
        GYRO_ALARM_HANDLE_IMMO = 0,
        GYRO_ALARM_HANDLE_SIREN_ONLY = 1,
    }

    // CODES
    // ---------------------------------------------------------

    public enum UART_CMD_SECTION_TYPE : short
    {
        UART_CMD_SECTION_SETT,
    }
    public enum UART_CMD_RESULT_TYPE : short
    {
        UART_CMD_RESULT_FAILED,
        UART_CMD_RESULT_SUCCESS,
    }
    public enum PHY_IFACE_TYPE : short
    {
        PHY_IFACE_TYPE_NRF,
        PHY_IFACE_TYPE_USB,
        PHY_IFACE_TYPE_CAN,
        /// <summary>
        /// Equals 3, the number of interfaces before it. Add new interfaces above it so the count
        /// stays right.
        /// </summary>
        PHY_IFACE_TYPE_CNT,
        // Other spellings of the same interfaces (the PHY_IFACE alias of DORNEVAN.Bussiness, DORNEVAN.Transport.Usb.StmVirtualCom-DORNEVAN.Transport.RF.Bluegiga, DORNEVAN.Presentation.Wpf).
        wireless = PHY_IFACE_TYPE_NRF,
        BLE = PHY_IFACE_TYPE_NRF,
        IFACE_BLE = PHY_IFACE_TYPE_NRF,
        PHY_BTLE = PHY_IFACE_TYPE_NRF,
        BLUETOOTH_ID = PHY_IFACE_TYPE_NRF,
        COM_IFACE_BLUEGIGA = PHY_IFACE_TYPE_NRF,
        usb = PHY_IFACE_TYPE_USB,
        PHY_USB = PHY_IFACE_TYPE_USB,
        IFACE_USB = PHY_IFACE_TYPE_USB,
        can = PHY_IFACE_TYPE_CAN,
        PHY_CAN = PHY_IFACE_TYPE_CAN,
        IFACE_CAN = PHY_IFACE_TYPE_CAN,
        /// <summary>
        /// No interface: the command keeps the interface it already names (never packed).
        /// </summary>
        PHY_NONE = -1,
        UNDEFINED = PHY_NONE,
    }
    public enum UART_CARSTATUS_TYPE : short
    {
        UART_CARSTATUS_NOT_ACCESS,
        UART_CARSTATUS_NOT_ACTUAL,
        UART_CARSTATUS_OFF,
        UART_CARSTATUS_ON
    }
    public enum UART_AUTHORIZE_TYPE : short
    {
        UART_AUTHORIZE_FAIL,
        UART_AUTHORIZE_SUCCESS,
        UART_AUTHORIZE_TIMEOUT
    }
    public enum UART_NRF_MODE_TYPE : short
    {
        UART_NRF_MODE_NORMAL,
        UART_NRF_MODE_PIN_REWRITE,
        UART_NRF_MODE_ADD_TAGS_PHONE,
        UART_NRF_MODE_ADD_TAGS_HW,
        UART_NRF_MODE_BOOT,
        UART_NRF_MODE_OFF,
        /// <summary>
        /// Value 6 is unused: OFF is 5 and SINGLE jumps to 7. Implicit members before it depend on
        /// their order for values 0..5.
        /// </summary>
        UART_NRF_MODE_SINGLE = 7,
        UART_NRF_MODE_NA = 8,
        UART_NRF_MODE_WAIT = 9,
    }


    /// <summary>
    /// Values are signed, so the underlying short is required. ZERO is listed second but is still
    /// 0; declaration order does not matter here.
    /// </summary>
    public enum UART_NRF_POWER_TYPE : short
    {
        UART_NRF_POWER_UP_4 = 4,
        UART_NRF_POWER_ZERO = 0,
        UART_NRF_POWER_DOWN_4 = -4,
        UART_NRF_POWER_DOWN_8 = -8,
        UART_NRF_POWER_DOWN_12 = -12,
        UART_NRF_POWER_DOWN_16 = -16,
        UART_NRF_POWER_DOWN_20 = -20,
        UART_NRF_POWER_DOWN_30 = -30,
        UART_NRF_POWER_DOWN_40 = -40,
    }

    public enum TRG : byte
    {
        NA = 0,
        ON = 1,
        OFF = 2,
        ERR = 3,
        // Names the device protocol of DORNEVAN.Bussiness uses: event values sent, and the answers of the UIMP 1.0 commands, erase/jump (2.0) and the autostart check
        START = ON,
        TRIGGERED = ON,
        STOP = OFF,
        SUBSCRIBE = NA,
        TRG_READY = ON,
        TRG_ERROR = OFF,
        TRG_CANCELED = ERR,
        TRG_MY_ERROR = NA,
        OK = ON,
        INVALID_REQUEST = OFF,
        UNKNOWN = ERR,
        CHECK_SET = ON,
        CHECK_RESET = OFF,
        CHECK_UNVAILABLE_ON_PLATFORM = NA,
        ERROR = ERR,
    }
    public enum CHANGE_SYSTEM : short
    {
        NA = 0,
        HOOD = 1,
        LOCK = 2,
    }

    // Values
    // ---------------------------------------------------------
    public enum RF_MODE_TYPE : short
    {
        RF_MODE_NA = 0,
        RF_MODE_NORMAL = 1,
        RF_MODE_PIN = 2,
        RF_MODE_ADD_RF_TAG = 3,
        RF_MODE_ADD_PHONE_TAG = 4,
        RF_MODE_NRF_BOOT = 5,
        RF_MODE_RF_OFF = 6,
    }
    public enum APPL_AZ_METHOD_TYPE : short
    {
        AZ_METHOD_GENERAL = 0,
        AZ_METHOD_FORCE_SWITCH = 1,
        AZ_METHOD_STOP_MODE = 2,
    }
    /// <summary>
    /// Members are distinct single bits (1, 2, 4), so they can be OR-ed together. 0 has no member.
    /// </summary>
    public enum APPL_IMMO_BLOCK_TYPE : short
    {
        IMMO_BLOCK_MANUAL_SERVICE = 1,
        IMMO_BLOCK_REMOTE = 2,
        IMMO_BLOCK_RTC = 4,
    }
    public enum HID_MODE_TYPE : short
    {
        HID_MODE_BLE,
        HID_MODE_NRF24,
    }
    /// <summary>
    /// No base type is given, so this enum is int, unlike most of the short enums here.
    /// </summary>
    public enum APPL_START_TYPE
    {
        APPL_START_SOFT = 0,
        APPL_START_MED = 1,
        /// <summary>
        /// 0xF is 15; 2 to 14 have no member.
        /// </summary>
        APPL_START_HARD = 0xF,
    }
    /// <summary>
    /// Every member after NA is numbered implicitly, so its value is its position in the list.
    /// Inserting a state shifts all later ones.
    /// </summary>
    public enum PIN_CODE_STATUS_TYPE : short
    {
        PIN_CODE_STATUS_NA = 0,
        PIN_CODE_STATUS_FIRST_INPUT, //BLINK
		PIN_CODE_STATUS_BLINK_FOR_FIRST_INPUT_SUBMIT,
        PIN_CODE_STATUS_REINPUT,
        PIN_CODE_STATUS_CORRECT_BLINK,//BLINK
        PIN_CODE_STATUS_UNCORRECT_BLINK,//BLINK
        PIN_CODE_STATUS_SAVE,
        PIN_CODE_STATUS_SECOND_FIRST_INPIT_WAITE,
        PIN_CODE_STATUS_SECOND_FIRST_INPIT,
        PIN_CODE_STATUS_SECOND_CORRECT_BLINK,//BLINK
        PIN_CODE_STATUS_SECOND_UNCORRECT_BLINK,//BLINK
        PIN_CODE_STATUS_SECOND_SAVE,
        PIN_CODE_STATUS_SET,
        PIN_CODE_STATUS_AUTORIZATION,
        PIN_CODE_STATUS_AUTORIZATION_OK,//BLINK
        PIN_CODE_STATUS_AUTORIZATION_NON,//BLINK
        PIN_CODE_STATUS_MENU_INPUT,
        PIN_CODE_STATUS_MENU_INPUT_BLINK,
        PIN_CODE_STATUS_ADD_RFTAG_ENTRY,
        PIN_CODE_STATUS_ADD_PHONE_TAG_ENTRY,
        PIN_CODE_STATUS_REMOVE_PHONE_TAGS_REQ,
        PIN_CODE_STATUS_REMOVE_PHONE_TAGS_ACK_BLINK,
        PIN_CODE_STATUS_REMOVE_HW_TAGS_ACK_BLINK,
        PIN_CODE_STATUS_NRF_BOOT,
        PIN_CODE_STATUS_ADD_NEW_DEVICE,
        PIN_CODE_STATUS_NO_TO_DO
    }

    public enum SCREEN_ROTATE_TYPE : short
    {
        SCREEN_ROTATE_NA = 0,
        SCREEN_ROTATE_L_HAND = 1,
        SCREEN_ROTATE_R_HAND = 2,
        SCREEN_ROTATE_AUTO = 3
        ,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        SR_HAND_LEFT = SCREEN_ROTATE_L_HAND,
        SR_HAND_RIGHT = SCREEN_ROTATE_R_HAND,
        SR_AUTO = SCREEN_ROTATE_AUTO,
    }

    public enum ECO_MOD_TYPE : short
    {
        ECO_MOD_NA,
        ECO_MOD_DYN,
        ECO_MOD_ECO,
        ECO_MOD_OPTIONAL, //turbo
    }

    public enum SERVICE_MODE_TYPE : short
    {
        SERVICE_MODE_OFF = 0,
        SERVICE_MODE_ON = 1,
        SERVICE_MODE_FIX = 2,
        /// <summary>
        /// 255 fits in short; it stands apart from 0..2 as the not-available marker.
        /// </summary>
        SERVICE_MODE_NA = 255,
        // Names DORNEVAN.Bussiness's ServiceModeHandler uses.
        EN = SERVICE_MODE_ON,
        DIS = SERVICE_MODE_OFF,
        TRANSPORT = SERVICE_MODE_FIX,
        IGNORE = SERVICE_MODE_NA,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        SM_OFF = SERVICE_MODE_OFF,
        SM_ON = SERVICE_MODE_ON,
        SM_FIX = SERVICE_MODE_FIX,
    }
    public enum DOOR_LOCK_MODE : short
    {
        DOOR_LOCK_MODE_NA = 0,
        DOOR_LOCK_MODE_SIGNAL,
        DOOR_LOCK_MODE_INTERVAL
    }
    public enum TAG_ADVERTIZE_TYPE : short
    {
        TAG_ADVERTIZE_DEFAULT = 0,
        TAG_ADVERTIZE_HIDE_NAME
    }

    public enum SIGNAL_INPT : short
    {
        SIGNAL_I_NA = 0,
        SIGNAL_I_CUSTOM,
        SIGNAL_I_SETT,
        SIGNAL_I_IGN,
        SIGNAL_I_ALARM,
        SIGNAL_I_ASTRT,
        SIGNAL_I_HOOD_END,
        /// <summary>
        /// Equals 7 and acts as the count of input roles. New roles go above it.
        /// </summary>
        SIGNAL_I_CNT
    }

    public enum SIGNAL_OUT : short
    {
        SIGNAL_O_NA = 0,
        SIGNAL_O_CUSTOM,
        SIGNAL_O_TEST_BLINK,
        SIGNAL_O_AEB_NC,
        SIGNAL_O_AEB_NO,
        SIGNAL_O_AVB, //5
        SIGNAL_O_HB,
        SIGNAL_O_HB_ALT_CTL,
        SIGNAL_O_LOCK,
        SIGNAL_O_UNLOCK,
        SIGNAL_O_LOCK_ALT_CTL, //10
        SIGNAL_O_SIREN,
        SIGNAL_O_KLB,
        SIGNAL_O_AUTH,
        SIGNAL_O_IGN,
        SIGNAL_O_STARTER,
        SIGNAL_O_SS_BTN,
        SIGNAL_O_BRAKE_PEDAL,
        SIGNAL_O_DOOR_IMIT,
        SIGNAL_O_KEY_BYPASS,
        /// <summary>
        /// Equals 19. New output roles go above it so the count and the //5 and //10 position notes
        /// stay correct.
        /// </summary>
        SIGNAL_O_CNT
    }

    public enum SERVER_CODE_TYPE : short
    {
        SERVER_CODE_BROADCAST = 0,
        SERVER_CODE_CAN_SUBSYSTEM,
        SERVER_CODE_BLE_SUBSYSTEM,
        SERVER_CODE_EXTERNAL_SOFT,
        SERVER_CODE_RELAY,
        SERVER_CODE_BLE_TAG,
        SERVER_CODE_BLE_PHONE,
        SERVER_CODE_MOBILE_SOFT,
        SERVER_CODE_HL,
        SERVER_CODE_TOR,
        SERVER_CODE_KLB,
        SERVER_CODE_ASTRT,
        SERVER_CODE_GSM,
        SERVER_CODE_IMMO,
        SERVER_CODE_IMMO_SUB,
        SERVER_CODE_ZVENO,
        SERVER_CODE_BLE_SIREN,
        /// <summary>
        /// Equals 17. New subsystem codes go above it.
        /// </summary>
        SERVER_CODE_CNT,
        // Names DORNEVAN.Bussiness (Domain) uses: the NRF (BLE chip) of a device, also of the NRF-only devices.
        DEST_NRF = SERVER_CODE_BLE_SUBSYSTEM,
        UI_SIGNALING = SERVER_CODE_BLE_SUBSYSTEM,
        UI_ACCESS = SERVER_CODE_BLE_SUBSYSTEM,
        UI_ALARM = SERVER_CODE_BLE_SUBSYSTEM,
        // Names the device protocol of DORNEVAN.Bussiness uses: the main controller (STM), the radio (NRF), the autostart module
        STM = SERVER_CODE_CAN_SUBSYSTEM,
        DEST_STM = SERVER_CODE_CAN_SUBSYSTEM,
        MAIN_CPU = SERVER_CODE_CAN_SUBSYSTEM,
        DEST_CODE_PANEL_RTU = SERVER_CODE_CAN_SUBSYSTEM,
        PRIMARY_BLOCK = SERVER_CODE_CAN_SUBSYSTEM,
        DEST_DEVICE = SERVER_CODE_CAN_SUBSYSTEM,
        DEST_LOADER = SERVER_CODE_CAN_SUBSYSTEM,
        BOOTLOADER = SERVER_CODE_CAN_SUBSYSTEM,
        IGLA = SERVER_CODE_CAN_SUBSYSTEM,
        LOCAL = SERVER_CODE_CAN_SUBSYSTEM,
        NRF = SERVER_CODE_BLE_SUBSYSTEM,
        BLUETOOTH = SERVER_CODE_BLE_SUBSYSTEM,
        RADIO_MODULE = SERVER_CODE_BLE_SUBSYSTEM,
        DEST_NRF_CODE = SERVER_CODE_BLE_SUBSYSTEM,
        dcNRF52 = SERVER_CODE_BLE_SUBSYSTEM,
        SECONDARY_BLOCK = SERVER_CODE_BLE_SUBSYSTEM,
        DEST_IGLAX = SERVER_CODE_BLE_SUBSYSTEM,
        UIM = SERVER_CODE_CAN_SUBSYSTEM,
        PATIENT_SIDE = SERVER_CODE_CAN_SUBSYSTEM,
        V = SERVER_CODE_CAN_SUBSYSTEM,
        DEST_BRL = SERVER_CODE_CAN_SUBSYSTEM,
        IMAGE1 = 0x12,
        IMAGE2 = 0x13,
        FLASH = 0x14,
        BCKP_REG = 0x15,
        SRV_EX = 0x16,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        PARAM = SERVER_CODE_CAN_SUBSYSTEM,
        SERVER_CODE_IGLA = SERVER_CODE_CAN_SUBSYSTEM,
        SERVER_CODE_TYPE__DEVICE = SERVER_CODE_CAN_SUBSYSTEM,
        ANOTHER = SERVER_CODE_CAN_SUBSYSTEM,
        CLIENT_AF = SERVER_CODE_CAN_SUBSYSTEM,
        VT_BL = SERVER_CODE_CAN_SUBSYSTEM,
        SERVER_CODE_NRF = SERVER_CODE_BLE_SUBSYSTEM,
        SERVER_CODE_TYPE__UZM_NRF52840 = SERVER_CODE_BLE_SUBSYSTEM,
        MASTER = SERVER_CODE_BLE_SUBSYSTEM,
        CLIENT_IGLA4 = SERVER_CODE_BLE_SUBSYSTEM,
        FIRMWARE_SERVER = SERVER_CODE_BLE_SUBSYSTEM,
    }
    /// <summary>
    /// 12288 is 0x3000.
    /// </summary>
    public enum STATE_ID_TYPE : short
    {
        STATE_ID_PING = 12288,
    }

    /// <summary>
    /// Implicitly numbered from 0 (ACC_MODE is 0, MILAGE is 11). SHOCK2 precedes SHOCK1, so
    /// reordering them changes both codes.
    /// </summary>
    public enum SENSOR_ID : short
    {
        SENSOR_ID_ACC_MODE,
        SENSOR_ID_SHOCK2,
        SENSOR_ID_SHOCK1,
        SENSOR_ID_ROLL,
        SENSOR_ID_SLOPE,
        SENSOR_ID_EXT_TEMP,
        SENSOR_ID_ENG_TEMP,
        SENSOR_ID_ONBRD_TEMP,
        SENSOR_ID_OUT_TEMP,
        SENSOR_ID_FUEL_ABS,
        SENSOR_ID_FUEL_REL,
        SENSOR_ID_MILAGE
    };

    /// <summary>
    /// Same numeric values as TRG (NA 0, ON 1, OFF 2, ERR 3). Changing one without the other makes
    /// the two disagree.
    /// </summary>
    public enum PARAM_TRIGGER_TYPE : short
    {
        PARAM_TRIGGER_NA = 0,
        PARAM_TRIGGER_ON = 1,
        PARAM_TRIGGER_OFF = 2,
        PARAM_TRIGGER_ERR = 3
        ,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        PTT_TRIGGER = PARAM_TRIGGER_ON,
        PTT_USER_END = PARAM_TRIGGER_OFF,
    };

    /// <summary>
    /// Most members take implicit values from the one before. Adding, removing or reordering a
    /// member renumbers every later identifier, and the trailing numeric notes must then be updated
    /// by hand.
    /// </summary>
    public enum PARAM_ID_TYPE : short
    {
        PARAM_ID_VERS = 0,
        PARAM_ID_PIN = 1,
        PARAM_ID_MIRR_CTL = 2,
        PARAM_ID_COMFORT = 3,
        PARAM_ID_WO = 4,
        PARAM_ID_SPEED_LOCK = 5,
        PARAM_ID_IGN_UNLOCK = 6,
        PARAM_ID_P_ESB = 7,
        PARAM_ID_AHJ = 8,
        PARAM_ID_P_ADD = 9,
        PARAM_ID_DBL_AUTH = 10,
        PARAM_ID_SOFT_VER = 11,
        PARAM_ID_PIN2 = 12,
        PARAM_ID_SERVICE_MODE = 13, /* Service mode status */
        SERVICE_MODE_ID = PARAM_ID_SERVICE_MODE,
        /// <summary>
        /// Explicit numbering stops here. Members from this one on count up by one (HL2 is 15,
        /// AEB_TEST is 16 and so on), so the //NN notes are the only check against drift.
        /// </summary>
        PARAM_ID_HL1_ID = 14,
        PARAM_ID_HL2_ID,
        PARAM_ID_AEB_TEST,
        PARAM_ID_TOR1_ID,
        PARAM_ID_GSM1_ID,
        PARAM_ID_ASTRT1_ID,
        PARAM_ID_IGLA_ID,
        PARAM_ID_AZ_TIME, //21
        PARAM_ID_INDIC_BY_AZ,
        PARAM_ID_AZ_CTL_SLAVE,
        PARAM_ID_AZ_CTL_EXT_PIN,
        PARAM_ID_AZL_IN,
        PARAM_ID_AZL_OUT, //26
        PARAM_ID_GYRO_ROLL_LEVEL,
        PARAM_ID_GYRO_ROLL_TIME,
        PARAM_ID_GYRO_SLOPE_LEVEL,
        PARAM_ID_GYRO_SLOPE_TIME,
        PARAM_ID_GYRO_SHOCK1_LEVEL,
        PARAM_ID_GYRO_SHOCK1_TIME,
        PARAM_ID_GYRO_SHOCK2_LEVEL,
        PARAM_ID_GYRO_SHOCK2_TIME,
        PARAM_ID_GYRO_ON,//35
        PARAM_ID_AUTH_MODE,
        PARAM_ID_IMMO_BLOCK,
        PARAM_ID_OUT_LOCK_INVERT,
        PARAM_ID_OUT_AUTH_INVERT, // 39
        PARAM_ID_OUT_SIREN_INVERT,
        PARAM_ID_CAR_FIND_SIREN,
        PARAM_ID_SWINF_PREAMBLE,
        PARAM_ID_SWINF_REV, //43
        PARAM_ID_SWINF_MEMSIZE,
        PARAM_ID_SWINF_FLSHR_VER,
        PARAM_ID_SWINF_NRF_VER,
        PARAM_ID_SWINF_SETT_ADDR,
        PARAM_ID_SWINF_RES_ADDR,
        PARAM_ID_SWINF_DEV_TYPE,
        PARAM_ID_SWINF_FLAGS,
        PARAM_ID_SWINF_DESC_ID,
        PARAM_ID_SWINF_DESC_NAME,
        PARAM_ID_ALT_SERV_BTN, //53
        PARAM_ID_GEARBOX_IS_MT,
        PARAM_ID_KLB_ID,
        PARAM_ID_GSM1_IFACE,
        PARAM_ID_ASTRT1_IFACE,
        PARAM_ID_HID_MODE,//58
        PARAM_ID_MONITOR_MODE,
        PARAM_ID_KLB_IFACE, //60
        PARAM_ID_SERIAL_NUM, //61
        PARAM_ID_PARENT_SERIAL,
        PARAM_ID_HW_TAGS_COUNT,
        PARAM_ID_SW_TAGS_COUNT,
        PARAM_ID_SOFT_VER_STR, //65
        PARAM_ID_SWINF_FLAG_ION,
        PARAM_ID_SWINF_FLAG_15MIN,
        PARAM_ID_RADIO_DFLT_OFF,
        PARAM_ID_AZ_STOP_MODE, //69
        PARAM_ID_PREAMBLE, //70
        PARAM_ID_HWINF_REV, //71
        PARAM_ID_MQTT_LOGIN, //72
        PARAM_ID_MQTT_PASS,
        PARAM_ID_MQTT_ADDR,
        PARAM_ID_MQTT_PORT,
        PARAM_ID_TLS_PSK,
        PARAM_ID_SNTP_ADDR,
        PARAM_ID_SNTP_PORT, //78
        PARAM_ID_GSM_BOUND_CODES,
        PARAM_ID_FW_AES,
        PARAM_ID_PROD_DATE,
        PARAM_ID_HW_REV, //82
        PARAM_ID_COM_BARCODE, //83
        PARAM_ID_USR_REV, //84
        PARAM_ID_AZ_SUPPORT, //85
        PARAM_ID_AZ_U_MIN, //86
        PARAM_ID_AZL_OK, //87
        PARAM_ID_DOOR_LOCK_MODE, //88
        PARAM_ID_TRACK_TOUT,
        PARAM_ID_BEACON_TOUT,
        PARAM_ID_APN_AUTO,
        PARAM_ID_APN_NAME, //92
        PARAM_ID_APN_LOGIN,
        PARAM_ID_APN_PASS, //94
        PARAM_ID_GSM_BOUND_HST, //95
        PARAM_ID_SERV_ALT_OUT, //96
        PARAM_ID_EB_ALT_AT,
        PARAM_ID_EB_ALT_ACCEL,
        PARAM_ID_SIREN_INFO_SIGNAL,
        PARAM_ID_PIN_BTN_IGNOR, //100
        PARAM_ID_ECO_MOD, //Options
        PARAM_ID_AZ_CTL_MODE,
        PARAM_ID_SWINF_APPL_START,
        PARAM_ID_ARM_DISARM_CTL,
        PARAM_ID_PERIMETER_GUARD, //105
        PARAM_ID_SL_OFF_TAG_DETECT, //106
        PARAM_ID_SL_TAG_DTCT_TOUT, //107
        PARAM_ID_AZ_METHOD,
        PARAM_ID_GYRO_ALARM_HNDL,
        PARAM_ID_ESB_AFTER_EB_OPT,
        PARAM_ID_ESB_AFTER_EB_RUN,
        PARAM_ID_ALARM_BTN, //112
        PARAM_ID_AVB_MODE,
        PARAM_ID_HB_CTL_MODE,
        PARAM_ID_AOUT_SERV_TOUT,
        PARAM_ID_SM_AOUT_RST_TOUT,
        PARAM_ID_BLOCK_CAR, //117
        PARAM_ID_ANALOG_SIREN_ON,
        PARAM_ID_IWM_DEV_ROLE_SLAVE,
        PARAM_ID_IN_ALARM_NOFF,
        PARAM_ID_NO_INDIC_BY_AUTH, //121
        PARAM_ID_KLB_AUTH_MODE, //122
        PARAM_ID_HB_IN_KLB_CTL, //123
        PARAM_ID_KLB_EXT_PIN_AUTH, //124
        PARAM_ID_AZ_NEUTR_USER_END,
        PARAM_ID_HL_SOURCE,
        PARAM_ID_DESCR_CONFIG_ID,
        PARAM_ID_USER_WARNING_BTN,
        PARAM_ID_AHJ_PER_TAG, //129
        PARAM_ID_MICROBOOT_VER,
        PARAM_ID_BOOT_VER,
        PARAM_ID_GSM_HW_MODEL,
        PARAM_ID_GSM_SW_VER,
        PARAM_ID_IGLA_IFACE,
        PARAM_ID_ASIREN_BEEP_TOUT,
        PARAM_ID_AEB_LOGIC,
        PARAM_ID_AB_ACTIV_BY_SERV,
        PARAM_ID_SPD_OVER_WRNG,
        PARAM_ID_SPD_OVER_WRNG_VAL,
        PARAM_ID_SPD_WRNG_HIST_RST,
        PARAM_ID_HANDSFREE,
        PARAM_ID_TAG_SENSITIVITY,
        PARAM_ID_TAG_ADVERTIZE,
        PARAM_ID_DESCR_CONFIG_DICT,
        PARAM_ID_SOFT_START,
        PARAM_ID_ROAMING_BEHV,
        PARAM_ID_DESCR_CONFIG_NAME,
        PARAM_ID_AZ_ENGINE_TYPE,
        PARAM_ID_TURBOTIMER, //Options
        PARAM_ID_DIGITAL_INDIC,
        PARAM_ID_KEY_HACK,

        /// <summary>
        /// IO_BEGIN and IO_00 share the value 152, and IO_00..IO_31 occupy 152..183 contiguously.
        /// Inserting any member above this point shifts every IO identifier and everything after
        /// it.
        /// </summary>
        PARAM_ID_IO_BEGIN,
        /// <summary>
        /// Each IO slot's trailing comment gives its direction. Whether a slot takes SIGNAL_INPT or
        /// SIGNAL_OUT codes follows that note, not the slot number.
        /// </summary>
        PARAM_ID_IO_00 = PARAM_ID_IO_BEGIN, // SIGNAL_OUT 
        PARAM_ID_IO_01, // SIGNAL_IN
        PARAM_ID_IO_02, // SIGNAL_IN
        PARAM_ID_IO_03, // SIGNAL_IN
        PARAM_ID_IO_04, // SIGNAL_IN
        PARAM_ID_IO_05, // SIGNAL_IN
        PARAM_ID_IO_06, // SIGNAL_IN
        PARAM_ID_IO_07, // SIGNAL_IN
        PARAM_ID_IO_08, // SIGNAL_IN
        PARAM_ID_IO_09, // SIGNAL_IN
        PARAM_ID_IO_10, // SIGNAL_OUT 
        PARAM_ID_IO_11, // SIGNAL_IN
        PARAM_ID_IO_12, // SIGNAL_OUT 
        PARAM_ID_IO_13, // SIGNAL_IN
        PARAM_ID_IO_14, // SIGNAL_OUT 
        PARAM_ID_IO_15, // SIGNAL_IN
        PARAM_ID_IO_16, // SIGNAL_IN
        PARAM_ID_IO_17, // SIGNAL_IN
        PARAM_ID_IO_18, // SIGNAL_OUT 
        PARAM_ID_IO_19, // SIGNAL_OUT 
        PARAM_ID_IO_20, // SIGNAL_OUT 
        PARAM_ID_IO_21, // SIGNAL_OUT 
        PARAM_ID_IO_22, // SIGNAL_IN
        PARAM_ID_IO_23, // SIGNAL_OUT 
        PARAM_ID_IO_24, // SIGNAL_IN
        PARAM_ID_IO_25, // SIGNAL_OUT 
        PARAM_ID_IO_26, // SIGNAL_OUT 
        PARAM_ID_IO_27, // SIGNAL_OUT 
        PARAM_ID_IO_28, // SIGNAL_OUT 
        PARAM_ID_IO_29, // SIGNAL_OUT 
        PARAM_ID_IO_30, // SIGNAL_OUT 
        PARAM_ID_IO_31, // SIGNAL_IN

        /// <summary>
        /// An alias of IO_31 (183), not a new value. The next member therefore continues at 184, so
        /// IO_END marks an inclusive upper bound.
        /// </summary>
        PARAM_ID_IO_END = PARAM_ID_IO_31,

        PARAM_ID_DIAG_BLOCK,
        PARAM_ID_BUZZ_VOL,
        PARAM_ID_BUZZ_TRG,
        PARAM_ID_SLEEP_DELAY,
        PARAM_ID_SHUTDOWN_DELAY,
        PARAM_ID_SAVEMOD_WHEN_SLEEP,
        PARAM_ID_SCREEN_ROTATE,
        PARAM_ID_PULSE_PERIOD,
        PARAM_ID_LIGHT_BTN_TOUT,
        PARAM_ID_LIGHT_ACC_TOUT,
        PARAM_ID_CURR_MODE,

        /// <summary>
        /// Equals 195: IO_31 is 183 and the ten members after it run from 184 to 194. Use it as the
        /// number of regular identifiers; anything added after it is not counted.
        /// </summary>
        PARAM_ID_COUNT /*= 195*/,
        /// <summary>
        /// Sits past PARAM_ID_COUNT (196), so code that walks 0..PARAM_ID_COUNT never reaches it.
        /// </summary>
        PARAM_ID_AZL_STD,
        // Names IglaLib (StmX settings records) uses; TERMINATE, the record that ends the list, is NA (0x7FF).
        PARAM_ID_PREAMB = PARAM_ID_SWINF_PREAMBLE,
        PARAM_ID_DEV_TYPE = PARAM_ID_SWINF_DEV_TYPE,
        PARAM_ID_DSCR_CODE = PARAM_ID_SWINF_DESC_ID,
        PARAM_ID_DSCR_NAME = PARAM_ID_SWINF_DESC_NAME,
        PARAM_ID_MIN_FLSH_VER = PARAM_ID_SWINF_FLSHR_VER,
        PARAM_ID_MIN_NRF_VER = PARAM_ID_SWINF_NRF_VER,
        PARAM_ID_START_ADDR = PARAM_ID_SWINF_APPL_START,
        PARAM_ID_TERMINATE = PARAM_ID_NA,
        // Name DORNEVAN.Bussiness (firmware requirements check) uses.
        PAR_STM32_HW_REVISION = PARAM_ID_HW_REV,
        /// <summary>
        /// The highest value that fits in 11 bits (0x7FF = 2047), so it can never collide with a
        /// real identifier. Keep every other member below it.
        /// </summary>
        PARAM_ID_NA = 0x7FF /* PARAM_ID == 11 bits */,
        // Names the device protocol of DORNEVAN.Bussiness uses
        PARAM_FAM_VERSIONS = PARAM_ID_VERS,
        DEVICE_SW = PARAM_ID_SOFT_VER,
        PARAM_ID_FIRMWARE_DEVICE_OLD = PARAM_ID_SOFT_VER,
        PARAM_ID_FIRMWARE_DEVICE_REVISION_OLD = PARAM_ID_SWINF_REV,
        PARAM_ID_FIRMWARE_DEVICE_DESCRIPTION_OLD = PARAM_ID_SWINF_DESC_NAME,
        PARAM_DEVICEID = PARAM_ID_SWINF_DEV_TYPE,
        PARAM_ID_SERIAL_NUMBER = PARAM_ID_SERIAL_NUM,
        PARAM_ID_PRODUCTION_NAME = PARAM_ID_COM_BARCODE,
        PARAM_BOARD_REVISION = PARAM_ID_HW_REV,
        PARAM_ENABLE_CUSTOM_DESCRIPTION = PARAM_ID_DESCR_CONFIG_ID,
        RF_FIRMWARE_VERSION = PARAM_ID_SOFT_VER,
        RF_FIRMWARE_REVISION = PARAM_ID_SWINF_REV,
        SLE_SLAVE_RCU_COUNT = PARAM_ID_PIN_BTN_IGNOR,
        PARAM_ID_UIM_AUTOSTART_MODE = PARAM_ID_AZ_CTL_MODE,
        PARAM_ID_UIM_AUTOSTART_TRG_IN = PARAM_ID_AZL_IN,
        PARAM_ID_UIM_AUTOSTART_TRG_OUT = PARAM_ID_AZL_OUT,
        PARAM_ID_UIM_AUTOSTART_TRG_STD = PARAM_ID_AZL_STD,
        PARAM_ID_UIM_CCD_Autostart = PARAM_ID_ASTRT1_ID,
        UNDEFINED = PARAM_ID_NA,
        // Names DORNEVAN.Bussiness's Frontend handlers use
        PAR_ID_127 = PARAM_ID_DESCR_CONFIG_ID,
        PAR_ID_147 = PARAM_ID_DESCR_CONFIG_NAME,
        PARAM_ID_SOS_BUTTON_MODE = PARAM_ID_ALARM_BTN,
        PARAM_ID_WARNING_BUTTON_MODE = PARAM_ID_USER_WARNING_BTN,
        PARAM_ID_USER_ALTERNATIVE_SERVICE_BUTTON_MODE = PARAM_ID_ALT_SERV_BTN,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        SOFT_VERSION = PARAM_ID_SOFT_VER,
        SOFTWARE_VERSION_STR = PARAM_ID_SOFT_VER_STR,
        SWINF_DESC_NAME = PARAM_ID_SWINF_DESC_NAME,
        SERVICE_MODE = PARAM_ID_SERVICE_MODE,
        AUTHORIZED_ACCES = PARAM_ID_KLB_AUTH_MODE,
        EXT_PIN_AUTH_REQ = PARAM_ID_KLB_EXT_PIN_AUTH,
        OUT_LOCK_INVERT = PARAM_ID_OUT_LOCK_INVERT,
        HB_CTL = PARAM_ID_HB_IN_KLB_CTL,
        P_ADD = PARAM_ID_P_ADD,
        HID_MODE = PARAM_ID_HID_MODE,
        GYRO_ROLL_LEVEL = PARAM_ID_GYRO_ROLL_LEVEL,
        GYRO_SLOPE_LEVEL = PARAM_ID_GYRO_SLOPE_LEVEL,
        GYRO_SHOCK_LEVEL_1 = PARAM_ID_GYRO_SHOCK1_LEVEL,
        GYRO_SHOCK_LEVEL_2 = PARAM_ID_GYRO_SHOCK2_LEVEL,
        WB_ISE_PARAM_ID__SOFT_VERSION = PARAM_ID_SOFT_VER,
        WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM = PARAM_ID_SOFT_VER_STR,
        WB_ISE_PARAM_ID__SWINF_DESC_NAME = PARAM_ID_SWINF_DESC_NAME,
        WB_ISE_PARAM_ID__SERVICE_MODE = PARAM_ID_SERVICE_MODE,
        WB_ISE_PARAM_ID__OUT_LOCK_INVERT = PARAM_ID_OUT_LOCK_INVERT,
        WB_ISE_PARAM_ID__INDICATION_BY_AUTOSTART = PARAM_ID_INDIC_BY_AZ,
        WB_ISE_PARAM_ID__AUTOSTART_CONTROL_SLAVE = PARAM_ID_AZ_CTL_SLAVE,
        WB_ISE_PARAM_ID__AUTOSTART_CONTROL_EXTERNAL_PIN = PARAM_ID_AZ_CTL_EXT_PIN,
        WB_ISE_PARAM_ID__COMFORT = PARAM_ID_COMFORT,
        WB_ISE_PARAM_ID__GEARBOX_IS_MANUAL = PARAM_ID_GEARBOX_IS_MT,
        WB_ISE_PARAM_ID__P_ADD = PARAM_ID_P_ADD,
        WB_ISE_PARAM_ID__RADIO_DEFAULT_OFF = PARAM_ID_RADIO_DFLT_OFF,
        WB_ISE_PARAM_ID__TAG_ON_AUTOSTART_BREAK = PARAM_ID_AZ_STOP_MODE,
        WB_ISE_PARAM_ID__AZ_METHOD_CTL_MODE = PARAM_ID_AZ_METHOD,
        WB_ISE_PARAM_ID__SWINF_FLAG_I_ON = PARAM_ID_SWINF_FLAG_ION,
        WB_ISE_PARAM_ID__TS100_BUZZER_VOLUME = PARAM_ID_BUZZ_VOL,
        WB_ISE_PARAM_ID__TS100_BUZZER_TRIGGER = PARAM_ID_BUZZ_TRG,
        WB_ISE_PARAM_ID__TS100_SLEEP_MODE = PARAM_ID_SLEEP_DELAY,
        WB_ISE_PARAM_ID__TS100_MEMORY_FEATURE = PARAM_ID_SAVEMOD_WHEN_SLEEP,
        WB_ISE_PARAM_ID__TS100_SCREEN_ROTATE = PARAM_ID_SCREEN_ROTATE,
        WB_ISE_PARAM_ID__TS100_PULSE_PERIOD = PARAM_ID_PULSE_PERIOD,
        WB_ISE_PARAM_ID__TS100_FLASHLIGHT_Operating_AFTER_PUSH = PARAM_ID_LIGHT_BTN_TOUT,
        WB_ISE_PARAM_ID__TS100_FLASHLIGHT_Operating_AFTER_TAPPINGS = PARAM_ID_LIGHT_ACC_TOUT,
        WB_ISE_PARAM_ID__TS_POWER_OFF_TIMEOUT = PARAM_ID_SHUTDOWN_DELAY,
        PARAM_SWIN_FLAG_SERVICE_MODE_EXIT = PARAM_ID_SWINF_FLAG_15MIN,
        PARAM_IGLA_VER = PARAM_ID_VERS,
        PARAM_SWIN_PREAMBLE = PARAM_ID_SWINF_PREAMBLE,
        PARAM_SWIN_REV = PARAM_ID_SWINF_REV,
        PARAM_SWIN_MEMORY_SIZE = PARAM_ID_SWINF_MEMSIZE,
        PARAM_FLASHER_VER = PARAM_ID_SWINF_FLSHR_VER,
        PARAM_NRF_VER = PARAM_ID_SWINF_NRF_VER,
        PARAM_DEV_ID = PARAM_ID_SWINF_DEV_TYPE,
        PARAM_FLAGS = PARAM_ID_SWINF_FLAGS,
        PARAM_SWIN_DESC_ID = PARAM_ID_SWINF_DESC_ID,
        PARAM_FLAG_MIRRCTL = PARAM_ID_MIRR_CTL,
        PARAM_FLAG_UYUT = PARAM_ID_COMFORT,
        PARAM_FLAG_WO = PARAM_ID_WO,
        PARAM_FLAG_SPEED20 = PARAM_ID_SPEED_LOCK,
        PARAM_FLAG_IGN_UNLOCK = PARAM_ID_IGN_UNLOCK,
        PARAM_FLAG_ESB = PARAM_ID_P_ESB,
        PARAM_AHJ_MODE = PARAM_ID_AHJ,
        PARAM_FLAG_PTADD = PARAM_ID_P_ADD,
        PARAM_SERVICE_MODE = PARAM_ID_SERVICE_MODE,
        PARAM_SERVICE_MODE_TIMEOUT = PARAM_ID_AOUT_SERV_TOUT,
        PARAM_SERVICE_MODE_TIMEOUT_REST_PERIOD = PARAM_ID_SM_AOUT_RST_TOUT,
        PARAM_FLAG_SLAVE_SYSTEM_ACTIVE = PARAM_ID_IWM_DEV_ROLE_SLAVE,
        PARAM_SIREN_OUT_BATTERY_ON = PARAM_ID_ANALOG_SIREN_ON,
        PARAM_FLAG_IMMO_EN = PARAM_ID_IMMO_BLOCK,
        PARAM_FLAG_ECO = PARAM_ID_ECO_MOD,
        PARAM_FLAG_SIREN_INFO = PARAM_ID_SIREN_INFO_SIGNAL,
        PARAM_FLAG_GYRO = PARAM_ID_GYRO_ON,
        PARAM_FLAG_ALARM_SENDING_EN = PARAM_ID_ALARM_BTN,
        PARAM_FLAG_OUT_LOCK_INVERT = PARAM_ID_OUT_LOCK_INVERT,
        PARAM_AEB_LOGIC_TYPE = PARAM_ID_AEB_LOGIC,
        PARAM_FLAG_SPD_OVER_WARNING = PARAM_ID_SPD_OVER_WRNG,
        PARAM_SPD_OVER_WARNING = PARAM_ID_SPD_OVER_WRNG_VAL,
        PARAM_SPD_OVER_WARNING_HIST_RST = PARAM_ID_SPD_WRNG_HIST_RST,
        PARAM_AMODE = PARAM_ID_AUTH_MODE,
        PARAM_HANDS_FREE_ALLOW = PARAM_ID_HANDSFREE,
        PARAM_ID_IGLA_SIREN_BEEP_TIMEOUT = PARAM_ID_ASIREN_BEEP_TOUT,
        PARAM_ID_IGLA_SLAVE_OFF_TAG_DETECT = PARAM_ID_SL_OFF_TAG_DETECT,
        PARAM_ID_IGLA_SLAVE_TAG_DETECTION_TOUT = PARAM_ID_SL_TAG_DTCT_TOUT,
        PARAM_ID_IGLA_EBS_AFTER_EB_OPT = PARAM_ID_ESB_AFTER_EB_OPT,
        PARAM_ID_IGLA_DIAG_BLOCK = PARAM_ID_DIAG_BLOCK,
        PARAM_ID_IGLA_SERIAL_NUMBER = PARAM_ID_SERIAL_NUM,
        PARAM_ID_IGLA_SOFT_VERSION = PARAM_ID_SOFT_VER,
        PARAM_ID_IGLA_SOFT_VERSION_STR_STM = PARAM_ID_SOFT_VER_STR,
        PARAM_ID_IGLA_BARCODE = PARAM_ID_COM_BARCODE,
        PARAM_ID_IGLA_SWINF_DESC_NAME = PARAM_ID_SWINF_DESC_NAME,
        PARAM_ID_IGLA_DEV_MODEL = PARAM_ID_HW_REV,
        PARAM_ID_IGLA_DEV_PRODUCTION_TIMESTAMP = PARAM_ID_PROD_DATE,
        PARAM_ID_IGLA_FLASHER_VERSION = PARAM_ID_SWINF_FLSHR_VER,
        PARAM_ID_IGLA_NRF_VERSION = PARAM_ID_SWINF_NRF_VER,
        PARAM_ID_IGLA_DEV_TYPE = PARAM_ID_SWINF_DEV_TYPE,
        PARAM_ID_IGLA_DESC_ID = PARAM_ID_SWINF_DESC_ID,
        PARAM_ID_IGLA_VERSIONS = PARAM_ID_MICROBOOT_VER,
        PARAM_ID_IGLA_BOOT_VERSIONS = PARAM_ID_BOOT_VER,
        PARAM_ID_IGLA_GSM_HW_MODEL = PARAM_ID_GSM_HW_MODEL,
        PARAM_ID_IGLA_GSM_SW_VERSION = PARAM_ID_GSM_SW_VER,
        PARAM_ID_IGLA_MIRR_CTL = PARAM_ID_MIRR_CTL,
        PARAM_ID_IGLA_COMFORT = PARAM_ID_COMFORT,
        PARAM_ID_IGLA_WO = PARAM_ID_WO,
        PARAM_ID_IGLA_SPEED_LOCK = PARAM_ID_SPEED_LOCK,
        PARAM_ID_IGLA_IGN_UNLOCK = PARAM_ID_IGN_UNLOCK,
        PARAM_ID_IGLA_P_ESB = PARAM_ID_P_ESB,
        PARAM_ID_IGLA_AHJ = PARAM_ID_AHJ,
        PARAM_ID_IGLA_AUTH_MODE = PARAM_ID_AUTH_MODE,
        PARAM_ID_IGLA_IMMO_BLOCK = PARAM_ID_IMMO_BLOCK,
        PARAM_ID_IGLA_OUT_LOCK_INVERT = PARAM_ID_OUT_LOCK_INVERT,
        PARAM_ID_IGLA_CAR_FIND_SIREN = PARAM_ID_CAR_FIND_SIREN,
        PARAM_ID_IGLA_SERVICE_MODE = PARAM_ID_SERVICE_MODE,
        PARAM_ID_HL_MODE = PARAM_ID_HL_SOURCE,
        PARAM_ID_DESCR_CONFIG_NUM = PARAM_ID_DESCR_CONFIG_ID,
        PARAM_ID_TIME_SIGNALING = PARAM_ID_ASIREN_BEEP_TOUT,
        PARAM_ID_MODE_ECO = PARAM_ID_ECO_MOD,
        PARAM_ID_STOP_MODE = PARAM_ID_AZ_STOP_MODE,
        PARAM_ID_ENGINE_TYPE = PARAM_ID_AZ_ENGINE_TYPE,
        PARAM_ID_TIME_SERVICE_MODE_REST = PARAM_ID_SM_AOUT_RST_TOUT,
        PARAM_IGLA4_HID_MODE = PARAM_ID_HID_MODE,
        PARAM_AF_CURR_INFO_SIGNAL = PARAM_ID_SIREN_INFO_SIGNAL,
        PARAM_AF_GYRO_ON = PARAM_ID_GYRO_ON,
        PARAM_AF_GYRO_MAX_LEN = PARAM_ID_GYRO_ROLL_LEVEL,
        PARAM_AF_GYRO_MAX_SPEED = PARAM_ID_GYRO_SLOPE_LEVEL,
        PARAM_AF_GYRO_MAX_QYRO1 = PARAM_ID_GYRO_SHOCK1_LEVEL,
        PARAM_AF_GYRO_MAX_QYRO2 = PARAM_ID_GYRO_SHOCK2_LEVEL,
        PARAM_AF_IS_SLAVE = PARAM_ID_AZ_SUPPORT,
        PARAM_AF_IS_SELF_LEARNING = PARAM_ID_AZL_OK,
        PARAM_AF_LEARN_UMIN = PARAM_ID_AZ_U_MIN,
        PARAM_AF_LEARN_TIME = PARAM_ID_AZ_TIME,
        PARAM_AF_LEARN_MIND = PARAM_ID_INDIC_BY_AZ,
        PARAM_AF_LEARN_CTOUT = PARAM_ID_AZ_CTL_SLAVE,
        PARAM_AF_LEARN_EXT_PIN = PARAM_ID_AZ_CTL_EXT_PIN,
        PARAM_AF_LEARN_CTMODE = PARAM_ID_AZ_CTL_MODE,
        PARAM_AF_ACCEL = PARAM_ID_GEARBOX_IS_MT,
        PARAM_AF_NEUTRAL_USER_END = PARAM_ID_AZ_NEUTR_USER_END,
        PARAM_AF_LIGHT_ALARM_MODE = PARAM_ID_DOOR_LOCK_MODE,
        PARAM_AF_ISSIREN_DEF_ON = PARAM_ID_ARM_DISARM_CTL,
        PARAM_AF_SERVICE_AUTO_OUT = PARAM_ID_AOUT_SERV_TOUT,
        PARAM_AF_SLAVE_SYS_ACTIV = PARAM_ID_IWM_DEV_ROLE_SLAVE,
        PARAM_AF_TRACK_TOUT = PARAM_ID_TRACK_TOUT,
        PARAM_AF_BEACON_TOUT = PARAM_ID_BEACON_TOUT,
        PARAM_AF_GYRO_ALARM_HANDLE = PARAM_ID_GYRO_ALARM_HNDL,
        PARAM_AF_SLAVE_OFFTAG_CATCH_AUTO_EN = PARAM_ID_SL_OFF_TAG_DETECT,
        PARAM_AF_SLAVE_OFFTAG_CATCH_TOUT = PARAM_ID_SL_TAG_DTCT_TOUT,
        PARAM_AF_EBS_AFTER_EB_OPT = PARAM_ID_ESB_AFTER_EB_OPT,
        PARAM_AF_AVB_METHOD = PARAM_ID_AVB_MODE,
        PARAM_AF_HB_CTLMODE = PARAM_ID_HB_CTL_MODE,
        PARAM_AF_APN_AUTO = PARAM_ID_APN_AUTO,
        PARAM_AF_APN_NAME = PARAM_ID_APN_NAME,
        PARAM_AF_APN_LOGIN = PARAM_ID_APN_LOGIN,
        PARAM_AF_APN_PASS = PARAM_ID_APN_PASS,
        PARAM_AF_AHJ_PER_TAG = PARAM_ID_AHJ_PER_TAG,
        PARAM_AF_HB_LIB_ENABLE = PARAM_ID_HB_IN_KLB_CTL,
        PARAM_ID_DEVICE_HID_MODE = PARAM_ID_HID_MODE,
        User_Named_Dictionary = PARAM_ID_DESCR_CONFIG_DICT,
    };
}
