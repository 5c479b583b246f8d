namespace Author.GlobalConf
{
        /* FW_MODE_TYPE */
public enum FW_MODE_TYPE : short
{
    /// <summary>
    /// The underlying type is short, so a cast from any short compiles, including values that match
    /// no member. Enum.IsDefined is the way to tell whether a value names a member.
    /// </summary>
    FW_MODE_NORMAL = 0, /* !< Normal operating mode. */
    FW_MODE_BOOT = 1,   /* !< Boot mode. */
}
        /* FW_VERSION_TYPE */
public enum FW_VERSION_TYPE : short
{
    /// <summary>
    /// Numbering starts at 1, so default(FW_VERSION_TYPE), which is 0, matches no member here.
    /// </summary>
    FW_VERSION_STM = 1,/*мк*/ /* !< Firmware version for STM microcontroller. */
    FW_VERSION_BOOT = 2,/*загрузчик*/ /* !< Firmware version for bootloader. */
    FW_VERSION_NRF = 3,/*тег*/ /* !< Firmware version for NRF. */
    // Names the device protocol of DORNEVAN.Bussiness uses
    Revision = FW_VERSION_STM,
    FW_TYPE_APP = FW_VERSION_STM,
    FW_TYPE_BOOT = FW_VERSION_BOOT,
    Version = FW_VERSION_NRF,
}
        /* GET_COORD_TYPE */
public enum GET_COORD_TYPE : short
{
    GET_COORD_TRACKING = 0, /* !< Tracking type for getting coordinates. */
    GET_COORD_BEACON = 1,   /* !< Beacon type for getting coordinates. */
    GET_COORD_ALARM = 2,    /* !< Alarm type for getting coordinates. */
    /// <summary>
    /// The values jump from 2 to 16, so do not treat GPS and LBS as a continuation of the 0..2
    /// sequence when iterating or range-checking.
    /// </summary>
    GET_COORD_GPS = 16,     /* !< GPS type for getting coordinates. */
    GET_COORD_LBS = 17,     /* !< LBS (Location Based Service) type for getting coordinates. */
}
        /* HB_CTL_MODE_TYPE */
public enum HB_CTL_MODE_TYPE : short
{
    HB_CTL_MODE_NA = 0,         /* !< Not available mode. */
    HB_CTL_MODE_CAN = 1,        /* !< CAN (Controller Area Network) mode. */
    HB_CTL_MODE_DISCR = 2,      /* !< Discrete mode. */
    HB_CTL_MODE_ALTERNATE = 3,  /* !< Alternate mode. */
    // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
    HCM_CAN = HB_CTL_MODE_CAN,
    HCM_DISCRETE = HB_CTL_MODE_DISCR,
    HCM_ALTERNATE = HB_CTL_MODE_ALTERNATE,
}
        /* HL_SOURCE_TYPE */
public enum HL_SOURCE_TYPE : short
{
    HL_SOURCE_SMART = 0,    /* !< Smart source for high-level source. */
    HL_SOURCE_CAR_STS = 1,  /* !< Car status source for high-level source. */
    HL_SOURCE_MZK = 2,      /* !< MZK source for high-level source. */
    HL_SOURCE_DISCR = 3,    /* !< Discrete source for high-level source. */
    // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
    HS_SMART = HL_SOURCE_SMART,
    HS_CAR_LIGHT = HL_SOURCE_CAR_STS,
    HS_MON_BUS = HL_SOURCE_MZK,
    HS_DISCR = HL_SOURCE_DISCR,
}
        /* ID_START_VALUE_TYPE */
public enum ID_START_VALUE_TYPE : short
{
    /// <summary>
    /// ID_EVENT_START_VALUE equals STS_EVENT_START_VALUE, and ID_STATE_START_VALUE equals
    /// EVENT_START_VALUE_MASK in MONITOR_EVENTS_START_VALUE. Changing one without the other breaks
    /// that correspondence.
    /// </summary>
    ID_PARAM_START_VALUE = 0,
    ID_EVENT_START_VALUE = 0x1000,
    ID_STATE_START_VALUE = 0x3000,
}
        /* IFACE_TYPE */
public enum IFACE_TYPE : short
{
    /// <summary>
    /// CAN, LIN, UART and IMI occupy a contiguous 0..8 range. IFACE_NA sits at 255, well outside
    /// it, so a range check such as value &lt;= IFACE_IMI_B excludes it.
    /// </summary>
    IFACE_CAN_A = 0,  /* !< CAN (Controller Area Network) interface type A. */
    IFACE_CAN_B = 1,  /* !< CAN interface type B. */
    IFACE_CAN_C = 2,  /* !< CAN interface type C. */
    IFACE_LIN_A = 3,  /* !< LIN (Local Interconnect Network) interface type A. */
    IFACE_LIN_B = 4,  /* !< LIN interface type B. */
    IFACE_UART_A = 5, /* !< UART (Universal Asynchronous Receiver/Transmitter) interface type A. */
    IFACE_UART_B = 6, /* !< UART interface type B. */
    IFACE_IMI_A = 7,  /* !< IMI interface type A. */
    IFACE_IMI_B = 8,  /* !< IMI interface type B. */
    /// <summary>
    /// The value 255 is shared with IWM_IFACE_NA and KLB_AUTH_MODE_NA, so "not available" has the
    /// same number across these enums.
    /// </summary>
    IFACE_NA = 255,   /* !< No interface available. */
}
        /* IO_INV */
public enum IO_INV : short
{
    IO_DIR = 0, /* !< Direct mode for input/output. */
    IO_INV = 1, /* !< Invert mode for input/output. */
}
        /* IO_PHY */
public enum IO_PHY : short
{
    /// <summary>
    /// IO_PHY_NA is 0, so a default-initialised field reads as "not available" rather than as a
    /// real pin mode.
    /// </summary>
    IO_PHY_NA = 0,  /* !< Physical interface type not available for input/output. */
    IO_PHY_IPD = 1, /* !< Input with Pull-Down physical interface type for input/output. */
    IO_PHY_IPU = 2, /* !< Input with Pull-Up physical interface type for input/output. */
    IO_PHY_OPD = 3, /* !< Output with Pull-Down physical interface type for input/output. */
    IO_PHY_OPU = 4, /* !< Output with Pull-Up physical interface type for input/output. */
    IO_PHY_OPP = 5, /* !< Output with Push-Pull physical interface type for input/output. */
    /// <summary>
    /// IO_PHY_CNT is not a physical mode. It equals the number of members before it (0..5). This
    /// makes it usable as an array length or an exclusive upper bound, but only while new modes are
    /// added before it and it is incremented.
    /// </summary>
    IO_PHY_CNT = 6,
}
        /* IWM_CAN_ID */
public enum IWM_CAN_ID : short
{
    /// <summary>
    /// All three identifiers are at most 0x7FF, so they fit an 11-bit standard CAN identifier. The
    /// answer ID sits 8 below the request ID.
    /// </summary>
    IWM_CAN_ID_ANS = 0x07E0,
    IWM_CAN_ID_REQ = 0x07E8,
    IWM_CAN_ID_BROADCAST = 0x07DF, /* !< Broadcast command CAN identifier for IWM. */
}
        /* IWM_DIRECTION */
public enum IWM_DIRECTION : short
{
    IWM_DIRECRION_CTMLAB_RESERVED1 = 0x00F0,
    IWM_DIRECRION_CTMLAB_RESERVED2 = 0x00F1,
    IWM_DIRECRION_KLB_AUTOSTART = 0x00F5,
    IWM_DIRECRION_AUTOSTART_KLB = 0x00F6,
    IWM_DIRECRION_IGLA_KLB = 0x00F7,
    IWM_DIRECRION_KLB_IGLA = 0x00F8,
    IWM_DIRECRION_IGLA_AUTOSTART = 0x00F9,
    IWM_DIRECRION_AUTOSTART_IGLA = 0x00FA,
    IWM_DIRECRION_GSM_AUTOSTART = 0x00FB,
    IWM_DIRECRION_AUTOSTART_GSM = 0x00FC,
    IWM_DIRECRION_IGLA_GSM = 0x00FD,
    IWM_DIRECRION_GSM_IGLA = 0x00FE, /* !< Communication direction from GSM module to IGLA module. */
}
        /* IWM_IFACE_TYPE */
public enum IWM_IFACE_TYPE : short
{
    /// <summary>
    /// These values match the CAN members of IFACE_TYPE (0, 1, 2 and 255), so a cast between the
    /// two enums keeps CAN A..C and NA aligned, but only while both keep these numbers.
    /// </summary>
    IWM_IFACE_CAN_A = 0, /* !< CAN interface type A for IWM. */
    IWM_IFACE_CAN_B = 1, /* !< CAN interface type B for IWM. */
    IWM_IFACE_CAN_C = 2, /* !< CAN interface type C for IWM. */
    IWM_IFACE_NA = 255,  /* !< No interface available for IWM. */
}
        /* IWM_KEY */
public enum IWM_KEY : short
{
    /// <summary>
    /// IWM_KEY members are grouped by feature rather than sorted by value. Before adding one, check
    /// that its number is unused, because C# accepts duplicate enum values silently.
    /// </summary>
    IWM_KEY_NA = 0,

    IWM_KEY_MON_SET = 7,
    IWM_KEY_MON_GET = 9,

    /// <summary>
    /// Each command group has CMD, REQ, ANS and CONFIRM keys. In the HL and KLB groups the first
    /// three step by 2, for example 21, 23, 25, then CONFIRM is ANS + 1 (26). The TOR, siren-off,
    /// alarm, service-mode, EB-mode and ESB-mode groups step by 1, for example 29..32.
    /// </summary>
    IWM_KEY_HL1F_CMD = 21,
    IWM_KEY_HL1F_REQ = 23,
    IWM_KEY_HL1F_ANS = 25,
    IWM_KEY_HL1F_CONFIRM = 26,
    IWM_KEY_HL1C_CMD = 37,
    IWM_KEY_HL1C_REQ = 39,
    IWM_KEY_HL1C_ANS = 41,
    IWM_KEY_HL1C_CONFIRM = 42,
    IWM_KEY_HL1O_CMD = 53,
    IWM_KEY_HL1O_REQ = 55,
    IWM_KEY_HL1O_ANS = 57,
    IWM_KEY_HL1O_CONFIRM = 58,
    /// <summary>
    /// HL2F has only a CONFIRM key here, at 74. Its CMD, REQ and ANS neighbours at 69, 71 and 73
    /// would follow the HL pattern but are not defined.
    /// </summary>
    IWM_KEY_HL2F_CONFIRM = 74,
    IWM_KEY_HL2C_CMD = 85,
    IWM_KEY_HL2C_REQ = 87,
    IWM_KEY_HL2C_ANS = 89,
    IWM_KEY_HL2C_CONFIRM = 90,
    IWM_KEY_HL2O_CMD = 101,
    IWM_KEY_HL2O_REQ = 103,
    IWM_KEY_HL2O_ANS = 105,
    IWM_KEY_HL2O_CONFIRM = 106,

    IWM_KEY_TOR1F_CMD = 29,
    IWM_KEY_TOR1F_REQ = 30,
    IWM_KEY_TOR1F_ANS = 31,
    IWM_KEY_TOR1F_CONFIRM = 32,
    IWM_KEY_TOR1C_CMD = 43,
    IWM_KEY_TOR1C_REQ = 44,
    IWM_KEY_TOR1C_ANS = 45,
    IWM_KEY_TOR1C_CONFIRM = 46,
    IWM_KEY_TOR1O_CMD = 59,
    IWM_KEY_TOR1O_REQ = 60,
    IWM_KEY_TOR1O_ANS = 61,
    IWM_KEY_TOR1O_CONFIRM = 62,
    IWM_KEY_TOR1_SIREN_OFF_CMD = 77,
    IWM_KEY_TOR1_SIREN_OFF_REQ = 78,
    IWM_KEY_TOR1_SIREN_OFF_ANS = 79,
    IWM_KEY_TOR1_SIREN_OFF_CONFIRM = 80,

    /// <summary>
    /// HL2C_CONFIRM is 90 and HL1_SIREN_OFF_CMD is 91, so the groups are adjacent. Extending HL2C
    /// past CONFIRM would collide.
    /// </summary>
    IWM_KEY_HL1_SIREN_OFF_CMD = 91,
    IWM_KEY_HL1_SIREN_OFF_REQ = 92,
    IWM_KEY_HL1_SIREN_OFF_ANS = 93,
    IWM_KEY_HL1_SIREN_OFF_CONFIRM = 94,

    IWM_KEY_HL2_SIREN_OFF_CMD = 96,
    IWM_KEY_HL2_SIREN_OFF_REQ = 97,
    IWM_KEY_HL2_SIREN_OFF_ANS = 98,
    IWM_KEY_HL2_SIREN_OFF_CONFIRM = 99,

    IWM_KEY_SPEED_ID = 27,
    IWM_KEY_SPEED_CALC = 28, /* !< Vehicle speed calculation. */
    IWM_KEY_EB_STEP_1 = 107,
    IWM_KEY_EB_STEP_2 = 108,
    IWM_KEY_EB_STEP_3 = 109,
    IWM_KEY_SIREN_STEP_1 = 110,
    IWM_KEY_SIREN_STEP_2 = 111,
    IWM_KEY_SIREN_STEP_3 = 112,
    IWM_KEY_SIREN_BLINK = 113,

    IWM_KEY_WRITE_TRY = 15, /* !< Key for a try to write a key. */

    IWM_KEY_AUT_STS_REQ = 47, /* !< Auto Start status request. */

    IWM_KEY_ALARM_ON_CMD = 33,  /* !< Command to activate the alarm system. */
    IWM_KEY_ALARM_ON_REQ = 34,  /* !< Request to activate the alarm system. */
    IWM_KEY_ALARM_ON_ANS = 35,  /* !< Answer to the request to activate the alarm system. */
    IWM_KEY_ALARM_ON_CONFIRM = 36, /* !< Confirmation of the alarm system activation. */

    IWM_KEY_SERVICE_MODE_ON_CMD = 49,    /* !< Command to activate the service mode. */
    IWM_KEY_SERVICE_MODE_ON_REQ = 50,    /* !< Request to activate the service mode. */
    IWM_KEY_SERVICE_MODE_ON_ANS = 51,    /* !< Answer to the request to activate the service mode. */
    IWM_KEY_SERVICE_MODE_ON_CONFIRM = 52, /* !< Confirmation of the service mode activation. */

    IWM_KEY_EB_MODE_SET_CMD = 65,   /* !< Command to set EB mode. */
    IWM_KEY_EB_MODE_SET_REQ = 66,   /* !< Request to set EB mode. */
    IWM_KEY_EB_MODE_SET_ANS = 67,   /* !< Answer to the request to set EB mode. */
    IWM_KEY_EB_MODE_SET_CONFIRM = 68, /* !< Confirmation of setting EB mode. */

    IWM_KEY_ESB_MODE_SET_CMD = 81,   /* !< Command to set ESB mode. */
    IWM_KEY_ESB_MODE_SET_REQ = 82,   /* !< Request to set ESB mode. */
    IWM_KEY_ESB_MODE_SET_ANS = 83,   /* !< Answer to the request to set ESB mode. */
    IWM_KEY_ESB_MODE_SET_CONFIRM = 84, /* !< Confirmation of setting ESB mode. */

    IWM_KEY_KLBF_CMD = 117,
    IWM_KEY_KLBF_REQ = 119,
    IWM_KEY_KLBF_ANS = 121,
    IWM_KEY_KLBF_CONFIRM = 122,
    IWM_KEY_KLBC_CMD = 133,
    IWM_KEY_KLBC_REQ = 135,
    IWM_KEY_KLBC_ANS = 137,
    IWM_KEY_KLBC_CONFIRM = 138,
    IWM_KEY_KLBO_CMD = 149,
    IWM_KEY_KLBO_REQ = 151,
    IWM_KEY_KLBO_ANS = 153,
    IWM_KEY_KLBO_CONFIRM = 154,

    IWM_KEY_ZVENO_BTN = 48,
}
        /* KEY_HACK_TYPE */
public enum KEY_HACK_TYPE : short
{
    /// <summary>
    /// KEY_HACK_NA is 0, so a default value means none is selected.
    /// </summary>
    KEY_HACK_NA = 0,        /* !< Key hack not available. */
    KEY_HACK_TL_IMI = 1,    /* !< TL_IMI. */
    KEY_HACK_NISSAN_Q = 2,  /* !< Nissan Q. */
    KEY_HACK_TL_IMI_2019 = 3, /* !< TL_IMI 2019 version. */
    KEY_HACK_HAVAL_UART = 4, /* !< HAVAL UART. */
    KEY_HACK_HAVAL_CAN = 5,  /* !< HAVAL CAN. */
    KEY_HACK_VAG_MQB1 = 6,   /* !< VAG MQB1 version. */
    // Name the app (DORNEVAN.Presentation.Wpf) uses: a descriptor with no key algorithm, so nothing to calculate
    KeyLoad = KEY_HACK_NA,
}
        /* KLB_AUTH_MODE_TYPE */
public enum KLB_AUTH_MODE_TYPE : short
{
    /// <summary>
    /// KLB_OFF is 0 and KLB_AUTH_MODE_NA is 255. These are separate states: one is switched off,
    /// the other is not available.
    /// </summary>
    KLB_OFF = 0,              /* !< KLB mode is off. */
    KLB_AUTH_MODE_MULTI = 1,  /* !< Multi-mode authentication for KLB. */
    KLB_AUTH_MODE_RF = 2,     /* !< RF (Radio Frequency) mode authentication for KLB. */
    KLB_AUTH_MODE_SLAVE = 3,  /* !< Slave mode authentication for KLB. */
    KLB_AUTH_MODE_EXT = 4,    /* !< External mode authentication for KLB. */
    KLB_AUTH_MODE_NA = 255,   /* !< KLB mode not available. */
    // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
    KAM_AS_NONE = KLB_OFF,
    KAM_AS_AUTH = KLB_AUTH_MODE_MULTI,
    KAM_AS_RF = KLB_AUTH_MODE_RF,
    KAM_AS_SLAVE = KLB_AUTH_MODE_SLAVE,
}
        /* LOG_LEVEL */
public enum LOG_LEVEL : short
{
    /// <summary>
    /// The values rise with severity from CONSOLE (0) to CRITICAL (3), so a threshold comparison
    /// such as level &gt;= LOG_LEVEL_NORMAL works only while this order is kept.
    /// </summary>
    LOG_LEVEL_CONSOLE = 0,  /* !< Console log level. */
    LOG_LEVEL_DEBUG = 1,    /* !< Debug log level. */
    LOG_LEVEL_NORMAL = 2,   /* !< Normal log level. */
    LOG_LEVEL_CRITICAL = 3, /* !< Critical log level. */
}
        /* LOG_MSG_ID */
public enum LOG_MSG_ID : short
{
    LOG_MSG_ID_NA = 0,
}
        /* LOG_MSG_LEVEL */
public enum LOG_MSG_LEVEL : short
{
    /// <summary>
    /// Ordered by value from INFO (0) to DUMP (3). DUMP is the highest number even though it is not
    /// an error level, so "&gt;= ERROR" also matches DUMP.
    /// </summary>
    LOG_MSG_LEVEL_INFO = 0,    /* !< Log message level: Information. */
    LOG_MSG_LEVEL_WARNING = 1, /* !< Log message level: Warning. */
    LOG_MSG_LEVEL_ERROR = 2,   /* !< Log message level: Error. */
    LOG_MSG_LEVEL_DUMP = 3,    /* !< Log message level: Dump. */
}
        /* LOG_MSG_TYPE */
public enum LOG_MSG_TYPE : short
{
    LOG_MSG_TYPE_TIME_SYNC = 0, /* !< Log message type: Time synchronization. */
    LOG_MSG_TYPE_TEXT = 1,      /* !< Log message type: Text message. */
    LOG_MSG_TYPE_BIN = 2,       /* !< Log message type: Binary message. */
}
        /* LOG_TAG */
public enum LOG_TAG : short
{
    LOG_TAG_SYS = 0,   /* !< Log tag: System. */
    LOG_TAG_GSM = 1,   /* !< Log tag: GSM (Global System for Mobile Communications). */
    LOG_TAG_SNTP = 2,  /* !< Log tag: SNTP (Simple Network Time Protocol). */
    LOG_TAG_FTP = 3,   /* !< Log tag: FTP (File Transfer Protocol). */
    LOG_TAG_MQTT = 4,  /* !< Log tag: MQTT (Message Queuing Telemetry Transport). */
    LOG_TAG_GNSS = 5,  /* !< Log tag: GNSS (Global Navigation Satellite System). */
    LOG_TAG_USB = 6,   /* !< Log tag: USB (Universal Serial Bus). */
    LOG_TAG_CAN = 7,   /* !< Log tag: CAN (Controller Area Network). */
    LOG_TAG_LOG = 8,   /* !< Log tag: Log. */
    LOG_TAG_PARAM = 9, /* !< Log tag: Parameter configuration. */
}
        /* MONITOR_EVENTS_START_VALUE */
public enum MONITOR_EVENTS_START_VALUE : short
{
    /// <summary>
    /// The two event ranges are told apart by bits 12 and 13. For example, (id &amp;
    /// EVENT_START_VALUE_MASK) gives 0x1000 for a state event and 0x2000 for a value event, so
    /// 0x1005 is a state event. The mask is the OR of the two start values: 0x1000 | 0x2000 =
    /// 0x3000.
    /// </summary>
    STS_EVENT_START_VALUE = 0x1000,  /* !< State event start value. */
    VAL_EVENT_START_VALUE = 0x2000,  /* !< Value event start value. */
    EVENT_START_VALUE_MASK = 0x3000, /* !< Event start value mask. */
}
        /* MQTT_CMD_CODE */
public enum MQTT_CMD_CODE : short
{
    /// <summary>
    /// Command codes and event codes share this one enum, and several numbers appear twice. 0x01 is
    /// both CAN and EV_SETT_RST. 0x0F is both CAN_EX and EV_USSD. 0x20 is both ENGINE_START and
    /// EV_INPT_IGN. 0x21 is both DOOR_LOCK and EV_INPT_ARM_BTN. 0x70 is both GET_SYS_INFO and
    /// EV_AUTH_STS.
    /// </summary>
    MQTT_CMD_CODE_CAN = 0x01,
    MQTT_CMD_CODE_CAN_EX = 0x0F,
    MQTT_CMD_CODE_GET_COORD = 0x10,
    /// <summary>
    /// SEND_COORD is 0, so it is also the default value of an uninitialised MQTT_CMD_CODE.
    /// </summary>
    MQTT_CMD_CODE_SEND_COORD = 0x00,
    MQTT_CMD_CODE_ENGINE_START = 0x20,
    MQTT_CMD_CODE_DOOR_LOCK = 0x21,
    MQTT_CMD_CODE_GET_SYS_INFO = 0x70,
    MQTT_CMD_CODE_REBOOT = 0xA1,
    MQTT_CMD_CODE_SYNC_TIME = 0x7B,
    MQTT_CMD_CODE_PROC_PAIR = 0xA2, /* !< Telephone tag pairing command. */
    MQTT_CMD_CODE_SETT_RST = 0xA3,  /* !< Reset to factory settings command. */
    MQTT_CMD_CODE_PARAM_GET = 0x73,
    MQTT_CMD_CODE_PARAM_SET = 0x74,
    MQTT_CMD_CODE_FW_UPDATE = 0x75, /* !< Firmware update command. */
    MQTT_CMD_CODE_USSD_START = 0x79,
    MQTT_CMD_CODE_USSD_READ_RES = 0x7A,

    /* EVENTS */
    MQTT_CMD_CODE_EV_SETT_RST = 0x01,
    /// <summary>
    /// Event codes 0x08..0x0F run contiguously. The command codes 0x01 and 0x0F reuse numbers from
    /// this range.
    /// </summary>
    MQTT_CMD_CODE_EV_JAMMING_DETECT = 0x08,
    MQTT_CMD_CODE_EV_ROAMING = 0x09,
    MQTT_CMD_CODE_EV_SYSTEM_RESET = 0x0A,
    MQTT_CMD_CODE_EV_SYNC_TIME = 0x0B,
    MQTT_CMD_CODE_EV_FW_UPDATE = 0x0C,
    MQTT_CMD_CODE_EV_LOG_DOWNLOAD = 0x0D, /* !< Log download event. */
    MQTT_CMD_CODE_EV_LOG_ERASE = 0x0E,    /* !< Log erase event. */
    MQTT_CMD_CODE_EV_USSD = 0x0F,

    MQTT_CMD_CODE_EV_INPT_IGN = 0x20,
    MQTT_CMD_CODE_EV_INPT_ARM_BTN = 0x21,
    MQTT_CMD_CODE_EV_INPT_AUTOSTART = 0x22,
    MQTT_CMD_CODE_EV_INPT_STS = 0x23,
    MQTT_CMD_CODE_EV_AUTOSTART = 0x30,
    MQTT_CMD_CODE_EV_BRD_TEMP = 0x40,
    MQTT_CMD_CODE_EV_VOLTAGE = 0x41,
    MQTT_CMD_CODE_EV_EXT_TEMP = 0x42,
    MQTT_CMD_CODE_EV_IMMO = 0x50,
    MQTT_CMD_CODE_EV_ARM = 0x60,
    MQTT_CMD_CODE_EV_DISARM = 0x61,
    MQTT_CMD_CODE_EV_ALARM = 0x62,
    MQTT_CMD_CODE_EV_LOCK = 0x63,
    MQTT_CMD_CODE_EV_AHJ_OFF = 0x64,
    MQTT_CMD_CODE_EV_KEY_WRITE = 0x65,
    MQTT_CMD_CODE_EV_HW_TAG_WRITE = 0x66,
    MQTT_CMD_CODE_EV_PHONE_TAG_WRITE = 0x67,
    MQTT_CMD_CODE_EV_SERVICE_MODE = 0x68,
    MQTT_CMD_CODE_EV_PIN_WRITE_MODE = 0x69,
    MQTT_CMD_CODE_EV_AUTH_STS = 0x70,
    MQTT_CMD_CODE_EV_OPEN_TRUNK_CMD = 0x71,
    MQTT_CMD_CODE_EV_IGN = 0x80,
    MQTT_CMD_CODE_EV_ENG = 0x81,
    MQTT_CMD_CODE_EV_TAG_LOW_BAT = 0x82,
    MQTT_CMD_CODE_EV_DRIVER_DOOR = 0x83,
    MQTT_CMD_CODE_EV_PASS_DOOR = 0x84,
    MQTT_CMD_CODE_EV_BACK_LEFT_DOOR = 0x85,
    MQTT_CMD_CODE_EV_BACK_RIGHT_DOOR = 0x86,
    MQTT_CMD_CODE_EV_ALL_DOORS = 0x87,
    MQTT_CMD_CODE_EV_TRUNK = 0x88,
    MQTT_CMD_CODE_EV_HOOD = 0x89,
    MQTT_CMD_CODE_EV_CAR_MOV = 0x90,
    MQTT_CMD_CODE_EV_DEBUG = 0xF0,
}
        /* MQ_ALARM_BTN_TYPE */
public enum MQ_ALARM_BTN_TYPE : short
{
    /// <summary>
    /// "REALESE" is spelled this way in the member name, and any code referring to it must match.
    /// </summary>
    MQ_ALARM_BTN_REALESE = 0, /* !< Alarm button is released. */
    MQ_ALARM_BTN_PUSH = 1,    /* !< Alarm button is pushed. */
}
        /* MQ_ALARM_TYPE */
public enum MQ_ALARM_TYPE : short
{
    /// <summary>
    /// There is no member for 0, so default(MQ_ALARM_TYPE) is not a defined alarm. The values jump
    /// from 3 to 16.
    /// </summary>
    MQ_ALARM_ORIGINAL_SIGNAL_WORK = 1,    /* !< Original signal work. */
    MQ_ALARM_IMMO_IGLA_WORK = 2,          /* !< IMMO IGLA work. */
    MQ_ALARM_ANJ_WORK = 3,                /* !< ANJ work. */
    MQ_ALARM_WEAK_HIT_SENSOR_WORK = 16,   /* !< Weak hit sensor work. */
    MQ_ALARM_STRONG_HIT_SENSOR_WORK = 17, /* !< Strong hit sensor work. */
    MQ_ALARM_MOTION_SENSOR_WORK = 18,     /* !< Motion sensor work. */
    MQ_ALARM_ANGLE_SENSOR_WORK = 19,      /* !< Angle sensor work. */
    MQ_ALARM_SECURE_ZONE = 20,            /* !< Secure zone violation. */
}
        /* MQ_ARM_TYPE */
public enum MQ_ARM_TYPE : short
{
    MQ_ARM_ORIGINAL_FOB = 1, /* !< Original FOB (Fob Key) is used for ARM. */
    MQ_ARM_HANDS_FREE = 2,   /* !< Hands-Free mode is used for ARM. */
}
        /* MQ_ASTRT_CMD_TYPE */
public enum MQ_ASTRT_CMD_TYPE : short
{
    /// <summary>
    /// Answers use 0..33 and errors use 240 and above, so "value &gt;= 240" separates the error
    /// codes. The numbers 242, 244 and 245 are skipped.
    /// </summary>
    MQ_ASTRT_CMD_ANS_STARTING = 0,               /* !< Answer: Starting command. */
    MQ_ASTRT_CMD_ANS_STARTED = 1,                /* !< Answer: Started command. */
    MQ_ASTRT_CMD_ANS_STOPED = 32,                /* !< Answer: Stopped command. */
    MQ_ASTRT_CMD_ANS_STOPING = 33,               /* !< Answer: Stopping command. */
    MQ_ASTRT_CMD_ERR_ALREADY_RUN = 240,          /* !< Error: Already running command error. */
    MQ_ASTRT_CMD_ERR_LOW_BATTERY = 241,          /* !< Error: Low Battery command error. */
    MQ_ASTRT_CMD_ERR_ENGINE_FAIL = 243,          /* !< Error: Engine Fail command error. */
    MQ_ASTRT_CMD_ERR_LOW_FUEL_LVL = 246,         /* !< Error: Low Fuel Level command error. */
    MQ_ASTRT_CMD_ERR_UNSUPPORT = 247,            /* !< Error: Unsupported command error. */
    MQ_ASTRT_CMD_ERR_NOT_LEARN = 248,            /* !< Error: Not Learned command error. */
    MQ_ASTRT_CMD_ERR_INVALID_MODE = 249,         /* !< Error: Invalid Mode command error. */
    MQ_ASTRT_CMD_ERR_OTHER_FAIL = 255,           /* !< Error: Other Failure command error. */
}
        /* MQ_ASTRT_INPUT_TYPE */
public enum MQ_ASTRT_INPUT_TYPE : short
{
    MQ_ASTRT_INPUT_NOT_ACTIVE = 0, /* !< Autostart input is not active. */
    MQ_ASTRT_INPUT_ACTIVE = 1,     /* !< Autostart input is active. */
}
        /* MQ_ASTRT_TYPE */
public enum MQ_ASTRT_TYPE : short
{
    MQ_ASTRT_ENG_RUN = 1,                  /* !< Autostart Engine Run command. */
    MQ_ASTRT_ENG_OFF = 16,                 /* !< Autostart Engine Off command. */
    MQ_ASTRT_IGN_INTERCEPT = 17,           /* !< Autostart Ignition Intercept command. */
    MQ_ASTRT_POWER_DOWN = 18,              /* !< Autostart Power Down command. */
    MQ_ASTRT_BY_COMMAND = 19,              /* !< Autostart command initiated by a command. */
    MQ_ASTRT_BY_TIMEOUT = 20,              /* !< Autostart command initiated by a timeout. */
    MQ_ASTRT_ERR = 21,                     /* !< Autostart command error. */
    MQ_ASTRT_PERIMETR_VIOLATION = 32,      /* !< Perimeter violation command for Autostart. */
    MQ_ASTRT_START = 48,                   /* !< Autostart command. */
    /// <summary>
    /// Failure reasons start at 240. This is the same threshold as MQ_ASTRT_CMD_TYPE errors, but
    /// the two enums assign different meanings to the same numbers.
    /// </summary>
    MQ_ASTRT_START_FAILED = 240,           /* !< Autostart command failed. */
    MQ_ASTRT_END_IGLA_DISCONNECT = 241,    /* !< End of the Autostart due to IGLA disconnection. */
    MQ_ASTRT_CONNECT_FAIL = 242,           /* !< Autostart command connect fail. */
    MQ_ASTRT_WRONG_ENG_STATUS = 243,       /* !< Autostart command failed due to an incorrect engine status. */
    MQ_ASTRT_ERR_CONNECT_FAIL = 244,       /* !< Autostart command connect fail error. */
}
        /* MQ_BACK_LEFT_DOOR_TYPE */
public enum MQ_BACK_LEFT_DOOR_TYPE : short
{
    MQ_BACK_LEFT_DOOR_OPEN = 1,  /* !< Back left door is open. */
    MQ_BACK_LEFT_DOOR_CLOSE = 0, /* !< Back left door is closed. */
}
        /* MQ_BACK_RIGHT_DOOR_TYPE */
public enum MQ_BACK_RIGHT_DOOR_TYPE : short
{
    MQ_BACK_RIGHT_DOOR_OPEN = 1,  /* !< Back right door is open. */
    MQ_BACK_RIGHT_DOOR_CLOSE = 0, /* !< Back right door is closed. */
}
        /* MQ_BLOCK_CAR_TYPE */
public enum MQ_BLOCK_CAR_TYPE : short
{
    /// <summary>
    /// FAULT is 0, so an uninitialised value reads as a fault rather than as on or off.
    /// </summary>
    MQ_BLOCK_CAR_ON = 1,    /* !< Car block is ON. */
    MQ_BLOCK_CAR_OFF = 2,   /* !< Car block is OFF. */
    MQ_BLOCK_CAR_FAULT = 0, /* !< Car block has a fault. */
}
        /* MQ_CENTRAL_LOCK_TYPE */
public enum MQ_CENTRAL_LOCK_TYPE : short
{
    MQ_CENTRAL_LOCK_OPEN = 1,  /* !< Central lock is open. */
    MQ_CENTRAL_LOCK_CLOSE = 0, /* !< Central lock is closed. */
}
        /* MQ_DISARM_TYPE */
public enum MQ_DISARM_TYPE : short
{
    MQ_DISARM_ORIGINAL_FOB = 1, /* !< Original fob is used for disarm. */
    MQ_DISARM_HANDS_FREE = 2,   /* !< Hands-free mode is used for disarm. */
}
        /* MQ_DOOR_LOCK_CTL_TYPE */
public enum MQ_DOOR_LOCK_CTL_TYPE : short
{
    /// <summary>
    /// Unlock is 16, not 0 or 2, so a value of 0 matches neither action.
    /// </summary>
    MQTT_CMD_ARG_LOCK = 1,   /* !< Door lock argument: Lock. */
    MQTT_CMD_ARG_UNLOCK = 16, /* !< Door lock argument: Unlock. */
}
        /* MQ_DRV_TYPE */
public enum MQ_DRV_TYPE : short
{
    MQ_DRV_OPEN = 1,  /* !< Driver's door is open. */
    MQ_DRV_CLOSE = 0, /* !< Driver's door is closed. */
}
        /* MQ_ENGINE_TYPE */
public enum MQ_ENGINE_TYPE : short
{
    MQ_ENG_ON = 1,  /* !< Engine is ON. */
    MQ_ENG_OFF = 0, /* !< Engine is OFF. */
}
        /* MQ_FTP_FW_TYPE */
public enum MQ_FTP_FW_TYPE : short
{
    /// <summary>
    /// Codes 0..20 describe the download stage and 21..25 describe the update stage. Both stages
    /// share one numbering, and SUCCESSFUL for download is 0 while SUCCESSFUL for update is 21.
    /// </summary>
    MQ_FTP_FW_DOWNLOAD_SUCCESSFUL = 0,        /* !< Firmware download successful. */
    MQ_FTP_FW_BUSY = 1,                       /* !< Firmware update is busy. */
    MQ_FTP_FW_FAIL = 2,                       /* !< Firmware download failed. */
    MQ_FTP_FW_FAIL_HW_VER_MISMATCH = 3,       /* !< Firmware download failed due to hardware version mismatch. */
    MQ_FTP_FW_APP_VER_SAME = 4,               /* !< Firmware download failed due to the same application version. */
    MQ_FTP_FW_SIGNATURE_BAD = 5,              /* !< Firmware download failed due to signature error. */
    MQ_FTP_FW_IO_ERR = 6,                     /* !< Firmware download failed due to IO error. */
    MQ_FTP_FW_CRC_RESOURCE_FAIL = 7,          /* !< Firmware download failed due to CRC resource error. */
    MQ_FTP_FW_CRC_INVALID = 8,                /* !< Firmware download failed due to invalid CRC. */
    MQ_FTP_FW_INVALID_LENGTH = 9,             /* !< Firmware download failed due to invalid length. */
    MQ_FTP_FW_SESSION_CFG_FAIL = 10,          /* !< Firmware download failed due to session configuration failure. */
    MQ_FTP_FW_SESSION_START_FAIL = 11,        /* !< Firmware download failed due to session start failure. */
    MQ_FTP_FW_FILE_NOT_FOUND = 12,            /* !< Firmware download failed due to file not found error. */
    MQ_FTP_FW_USER_INVALID = 13,              /* !< Firmware download failed due to invalid user. */
    MQ_FTP_FW_PASSWORD_INVALID = 14,          /* !< Firmware download failed due to invalid password. */
    MQ_FTP_FW_CONNECTION_ERR = 15,            /* !< Firmware download failed due to connection error. */
    MQ_FTP_FW_SERVER_NOT_FOUND = 16,          /* !< Firmware download failed due to server not found error. */
    MQ_FTP_FW_NETWORK_ERR = 17,               /* !< Firmware download failed due to network error. */
    MQ_FTP_FW_DOWNLOAD_ERR = 18,              /* !< Firmware download failed due to download error. */
    MQ_FTP_FW_UNKNOWN_ERR = 19,               /* !< Firmware download failed due to unknown error. */
    MQ_FTP_FW_INTERNET_FAIL = 20,             /* !< Firmware download failed due to internet connection failure. */
    MQ_FTP_FW_UPDATE_SUCCESSFUL = 21,         /* !< Firmware update successful. */
    MQ_FTP_FW_UPDATE_FAIL = 22,               /* !< Firmware update failed. */
    MQ_FTP_FW_RECEIVE_TIMEOUT = 23,           /* !< Firmware update failed due to receive timeout. */
    MQ_FTP_FW_FTP_BUSY = 24,                  /* !< Firmware update failed due to FTP (File Transfer Protocol) busy state. */
    MQ_FTP_FW_CONNECTION_TIMEOUT = 25,        /* !< Firmware update failed due to connection timeout. */
}
        /* MQ_HOOD_TYPE */
public enum MQ_HOOD_TYPE : short
{
    MQ_HOOD_OPEN = 1,  /* !< Hood is open. */
    MQ_HOOD_CLOSE = 0, /* !< Hood is closed. */
}
        /* MQ_IGN_INPUT_TYPE */
public enum MQ_IGN_INPUT_TYPE : short
{
    MQ_IGN_INPUT_OFF = 0, /* !< Ignition input is off. */
    MQ_IGN_INPUT_ON = 1,  /* !< Ignition input is on. */
}
        /* MQ_IGN_TYPE */
public enum MQ_IGN_TYPE : short
{
    MQ_IGN_ON = 1,  /* !< Ignition is on. */
    MQ_IGN_OFF = 0, /* !< Ignition is off. */
}
        /* MQ_LOG_DWNL_TYPE */
public enum MQ_LOG_DWNL_TYPE : short
{
    /// <summary>
    /// START is 0 and SUCCESS is 1. Errors are 2 and above.
    /// </summary>
    MQ_LOG_DWNL_START = 0,             /* !< Log download start. */
    MQ_LOG_DWNL_SUCCESS = 1,           /* !< Log download successful. */
    MQ_LOG_DWNL_ERR_CONFIG = 2,        /* !< Log download failed due to configuration error. */
    MQ_LOG_DWNL_ERR_START = 3,         /* !< Log download failed due to start error. */
    MQ_LOG_DWNL_ERR_LOG_NUM = 4,       /* !< Log download failed due to log number error. */
    MQ_LOG_DWNL_ERR_MKDIR = 5,         /* !< Log download failed due to mkdir error. */
    MQ_LOG_DWNL_ERR_WRITE = 6,         /* !< Log download failed due to write error. */
}
        /* MQ_LOG_ERASE_TYPE */
public enum MQ_LOG_ERASE_TYPE : short
{
    MQ_LOG_ERASE_SUCCESS = 0, /* !< Log erase successful. */
    MQ_LOG_ERASE_ERR = 1,     /* !< Log erase failed. */
}
        /* MQ_LOW_POWER_TAG_TYPE */
public enum MQ_LOW_POWER_TAG_TYPE : short
{
    /// <summary>
    /// TAG_1_2 is 3, which equals TAG_1 | TAG_2, so the values can be read as a bit set: bit 0 is
    /// tag 1 and bit 1 is tag 2.
    /// </summary>
    MQ_LOW_POWER_TAG_1 = 1,   /* !< Low power tag 1. */
    MQ_LOW_POWER_TAG_2 = 2,   /* !< Low power tag 2. */
    MQ_LOW_POWER_TAG_1_2 = 3, /* !< Low power tags 1 and 2. */
}
        /* MQ_OPEN_TRUNK_CMD_TYPE */
public enum MQ_OPEN_TRUNK_CMD_TYPE : short
{
    MQ_OT_CMD_ORIGINAL_FOB = 1, /* !< Open trunk command with original fob. */
    MQ_OT_CMD_HANDS_FREE = 2,   /* !< Open trunk command with hands-free mode. */
}
        /* MQ_PASS_DOOR_TYPE */
public enum MQ_PASS_DOOR_TYPE : short
{
    MQ_PASS_DOOR_OPEN = 1,  /* !< Passenger door is open. */
    MQ_PASS_DOOR_CLOSE = 0, /* !< Passenger door is closed. */
}
        /* MQ_PASS_TWO_DOOR_TYPE */
public enum MQ_PASS_TWO_DOOR_TYPE : short
{
    MQ_PASS_TWO_DOOR_OPEN = 1,  /* !< Second passenger door is open. */
    MQ_PASS_TWO_DOOR_CLOSE = 0, /* !< Second passenger door is closed. */
}
        /* MQ_ROAMING_TYPE */
public enum MQ_ROAMING_TYPE : short
{
    MQ_ROAMING_OFF = 0, /* !< Roaming is off. */
    MQ_ROAMING_ON = 1,  /* !< Roaming is on. */
}
        /* MQ_RST_TO_FACTORY_SET_TYPE */
public enum MQ_RST_TO_FACTORY_SET_TYPE : short
{
    MQ_RST_TO_FACTORY_SET_HARD = 0,      /* !< Reset to factory settings: Hard reset. */
    MQ_RST_TO_FACTORY_SET_USB_COM = 1,   /* !< Reset to factory settings: USB COM. */
    MQ_RST_TO_FACTORY_SET_SMARTPHONE = 2, /* !< Reset to factory settings: Smartphone. */
}
        /* MQ_SERVICE_MODE_TYPE */
public enum MQ_SERVICE_MODE_TYPE : short
{
    MQ_SERVICE_MODE_ACTIVE = 1,  /* !< Service mode is active. */
    MQ_SERVICE_MODE_DEACTIVE = 0, /* !< Service mode is deactive. */
}
        /* MQ_SYSTEM_RST_TYPE */
public enum MQ_SYSTEM_RST_TYPE : short
{
    MQ_SYSTEM_RST_LOW_PWR = 1,     /* !< Low power system reset. */
    MQ_SYSTEM_RST_WINDOW_WDG = 2,  /* !< Window Watchdog system reset. */
    MQ_SYSTEM_RST_IWDG = 3,        /* !< Independent Watchdog system reset. */
    MQ_SYSTEM_RST_SOFT = 4,        /* !< Software system reset. */
    MQ_SYSTEM_RST_POR = 5,         /* !< Power-On Reset system reset. */
    MQ_SYSTEM_RST_RST_PIN = 6,     /* !< Reset pin system reset. */
    MQ_SYSTEM_RST_BOR = 7,         /* !< Brown-Out Reset system reset. */
}
        /* MQ_TAG_TYPE */
public enum MQ_TAG_TYPE : short
{
    MQ_TAG_PAIR = 1,    /* !< Pair tag. */
    MQ_TAG_UNPAIR = 0,  /* !< Unpair tag. */
}
        /* MQ_TRG_TYPE_TYPE */
public enum MQ_TRG_TYPE_TYPE : short
{
    /// <summary>
    /// ON is 3 and OFF is 2, while PARAM_DATA_TYPE uses 1 for ON and 2 for OFF. A direct cast
    /// between the two enums maps ON incorrectly.
    /// </summary>
    MQ_TRG_NA = 0,   /* !< Trigger not available. */
    MQ_TRG_ON = 3,   /* !< Trigger ON. */
    MQ_TRG_OFF = 2,  /* !< Trigger OFF. */
}
        /* MQ_TRUNK_TYPE */
public enum MQ_TRUNK_TYPE : short
{
    MQ_TRUNK_OPEN = 1,  /* !< Trunk is open. */
    MQ_TRUNK_CLOSE = 0, /* !< Trunk is closed. */
}
        /* MQ_USSD_READ_RES_TYPE */
public enum MQ_USSD_READ_RES_TYPE : short
{
    /// <summary>
    /// Success is 0 and failures use the 0xF0..0xFF band. The same numbers mean different things
    /// across the three USSD enums: 0xF1 is ERR_PARAM here but CANCEL in the request enum.
    /// </summary>
    MQ_USSD_READ_RES_SUCCESS = 0,         /* !< USSD read response successful. */
    MQ_USSD_READ_RES_ERR_PARAM = 0xf1,    /* !< USSD read response failed due to incorrect parameters. */
    MQ_USSD_READ_RES_ERR_NAK = 0xff,      /* !< USSD read response failed due to NACK. */
}
        /* MQ_USSD_REQ_TYPE */
public enum MQ_USSD_REQ_TYPE : short
{
    MQ_USSD_REQ_SUCCESS = 0,      /* !< USSD request successful. */
    MQ_USSD_REQ_TIMEOUT = 0xF0,   /* !< USSD request timeout. */
    MQ_USSD_REQ_CANCEL = 0xF1,     /* !< USSD request canceled. */
    MQ_USSD_REQ_UKNOWN_ERR = 0xFE, /* !< USSD request failed due to an unknown error. */
    MQ_USSD_REQ_NAK = 0xFF,       /* !< USSD request failed due to NACK. */
}
        /* MQ_USSD_START_TYPE */
public enum MQ_USSD_START_TYPE : short
{
    MQ_USSD_START_SUCCESS = 0,    /* !< USSD start successful. */
    /// <summary>
    /// ERR_PARAM is 0xF0 here, but 0xF1 in MQ_USSD_READ_RES_TYPE.
    /// </summary>
    MQ_USSD_START_ERR_PARAM = 0xf0, /* !< USSD start failed due to incorrect parameters. */
    MQ_USSD_START_ERR_BUSY = 0xf2, /* !< USSD start failed due to busy state. */
    MQ_USSD_START_ERR_NAK = 0xff,   /* !< USSD start failed due to NACK. */
}
        /* PARAM_ACCESS_TYPE */
public enum PARAM_ACCESS_TYPE : short
{
    /// <summary>
    /// Access rises from NO to RW, so "access &gt;= PARAM_ACCESS_RO" means the parameter is
    /// readable, but only while this order is kept.
    /// </summary>
    PARAM_ACCESS_NO = 0, /* !< No access to the parameter. */
    PARAM_ACCESS_RO = 1, /* !< Read-only access to the parameter. */
    PARAM_ACCESS_RW = 2, /* !< Read-write access to the parameter. */
    // Names the device protocol of DORNEVAN.Bussiness uses
    NONE = PARAM_ACCESS_NO,
    _U = PARAM_ACCESS_NO,
    // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
    ACCESS_DISABLE = PARAM_ACCESS_NO,
    NO_ACCESS = PARAM_ACCESS_NO,
    READ_WRITE = PARAM_ACCESS_RW,
}
        /* PARAM_DATA_TYPE */
public enum PARAM_DATA_TYPE : short
{
    PARAM_DATA_TRIGGER_NA = 0, /* !< Parameter data type: Trigger, not available. */
    PARAM_DATA_TRIGGER_ON = 1, /* !< Parameter data type: Trigger ON. */
    PARAM_DATA_TRIGGER_OFF = 2, /* !< Parameter data type: Trigger OFF. */
    PARAM_DATA_BLOB = 3, /* !< Parameter data type: Blob (Binary Large Object). */
    /// <summary>
    /// From 4 to 7 the width doubles with each step: byte size = 1 &lt;&lt; (value - 4). For
    /// example, PARAM_DATA_4_BYTE (6) gives 1 &lt;&lt; 2 = 4. BLOB and the trigger types have no
    /// fixed width.
    /// </summary>
    PARAM_DATA_1_BYTE = 4, /* !< Parameter data type: 1 byte. */
    PARAM_DATA_2_BYTE = 5, /* !< Parameter data type: 2 bytes. */
    PARAM_DATA_4_BYTE = 6, /* !< Parameter data type: 4 bytes. */
    PARAM_DATA_8_BYTE = 7, /* !< Parameter data type: 8 bytes. */
    // Names IglaLib (StmX parameter records) uses.
    PARAM_8_t = PARAM_DATA_1_BYTE,
    PARAM_16_t = PARAM_DATA_2_BYTE,
    PARAM_32_t = PARAM_DATA_4_BYTE,
    PARAM_64_t = PARAM_DATA_8_BYTE,
    PARAM_BLB_t = PARAM_DATA_BLOB,
    // Names the device protocol of DORNEVAN.Bussiness uses
    UNDEF = PARAM_DATA_TRIGGER_NA,
    // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
    NO_DATA = PARAM_DATA_TRIGGER_NA,
    STRING = PARAM_DATA_BLOB,
}
}
