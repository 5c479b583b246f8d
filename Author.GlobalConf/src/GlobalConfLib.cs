namespace Author.GlobalConf;

/// <summary>
/// Код режима запуска из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AEB_LOGIC_TYPE : short
{
	/// <summary>
	/// Открытый
	/// </summary>
	AEB_LOGIC_NC = 0,
	/// <summary>
	/// Закрытый
	/// </summary>
	AEB_LOGIC_NO
};

/// <summary>
/// Код режима АП из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AHJ_MODE_TYPE : short
{
	/// <summary>
	/// Zero means not set, so a zeroed configuration reads as NA.
	/// </summary>
	AHJ_MODE_NA = 0,
	/// <summary>
	/// После выхода из охранного режима, поворот включается. Повторная комада не выключает его. Выключается при поступлении соответствующей команды.
	/// </summary>
	AHJ_MODE_ON,
	/// <summary>
	/// После выхода из охранного режима, поворот включается. Повторная комада выключает его.
	/// </summary>
	AHJ_MODE_OFF,
	/// <summary>
	/// После выхода из охранного режима, поворот включается.
	/// </summary>
	AHJ_MODE_SUPER
	,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	AJM_AUTO = AHJ_MODE_NA,
	AJM_ON = AHJ_MODE_ON,
	AJM_OFF = AHJ_MODE_OFF,
	AJM_SUPER = AHJ_MODE_SUPER,
};

/// <summary>
/// Код режима авторизации из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AUTH_MODE_TYPE : short
{
	/// <summary>
	/// Многошаговый
	/// </summary>
	AUTH_MODE_MULTI,
	/// <summary>
	/// Пошаговый
	/// </summary>
	AUTH_MODE_STEP,
	/// <summary>
	/// Двойное нажатие
	/// </summary>
	AUTH_MODE_DBL,
	/// <summary>
	/// Подчинённый...
	/// </summary>
	AUTH_MODE_SLAVE,

	/// <summary>
	/// Unlike most of these enums, 0 here is a real mode (MULTI). Not set is 255, so a zeroed value
	/// reads as MULTI, not NA.
	/// </summary>
	AUTH_MODE_NA = 255,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	AM_MULTI = AUTH_MODE_MULTI,
	AM_STEP = AUTH_MODE_STEP,
	AM_DOUBLE = AUTH_MODE_DBL,
	AM_SLAVE = AUTH_MODE_SLAVE,
}

/// <summary>
/// Код режима валет из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AVB_MODE_TYPE : short
{
	/// <summary>
	/// Zero means not set. The next members take 1, 2 and 3 in the order written, so inserting a
	/// member shifts the ones after it.
	/// </summary>
	AVB_MODE_NA = 0,
	/// <summary>
	/// Всегда (факт наличия джампера в сервисной колодки)
	/// </summary>
	AVB_MODE_ON_ALWAYS,
	AVB_MODE_ON_IN_AHJ_ONLY,
	AVB_MODE_OFF
	,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	AVB_ON_ALWAYS = AVB_MODE_ON_ALWAYS,
	AVB_ON_ONLY_IN_AHJ = AVB_MODE_ON_IN_AHJ_ONLY,
	AVB_OFF = AVB_MODE_OFF,
};

/// <summary>
/// Код режима запуска из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AZ_CTL_MODE : short
{
	/// <summary>
	/// Zero means not set. The modes follow as 1 to 4 in the order written.
	/// </summary>
	AZ_CTL_MODE_MODE_NA = 0,
	AZ_CTL_MODE_MOTOR,
	AZ_CTL_MODE_PREHEATER,
	AZ_CTL_MODE_EXT_KEY,
	AZ_CTL_MODE_STD_AZ
	,
	// Name DORNEVAN.Bussiness's autostart handlers use
	AZ_CTL_MODE_CONTROL = AZ_CTL_MODE_STD_AZ,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	ACM_AHO = AZ_CTL_MODE_MOTOR,
	ACM_AJP = AZ_CTL_MODE_PREHEATER,
	ACM_ARM = AZ_CTL_MODE_EXT_KEY,
	ACM_ASMP = AZ_CTL_MODE_STD_AZ,
};


/// <summary>
/// Код типа двигателя автомобиля из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AZ_ENGINE_TYPE : short
{
	/// <summary>
	/// Diesel is 0, so a zeroed value reads as diesel and not as unset.
	/// </summary>
	AZ_ENGINE_TYPE_DIESEL = 0,
	AZ_ENGINE_TYPE_PETROL
	,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	AET_DIESEL = AZ_ENGINE_TYPE_DIESEL,
	AET_PETROL = AZ_ENGINE_TYPE_PETROL,
};

/// <summary>
/// Код режима запуска из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AZ_METHOD_TYPE : short
{
	/// <summary>
	/// The methods run 0 to 3 in order. Not set is 0xFF, not 0.
	/// </summary>
	AZ_METHOD_AIGNSTRT = 0,
	AZ_METHOD_SSB,
	AZ_METHOD_BMW_F,
	AZ_METHOD_BMW_G,
	AZ_METHOD_NA = 0xFF
	,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	AMT_AUTO = AZ_METHOD_AIGNSTRT,
	AMT_USER = AZ_METHOD_SSB,
};

/// <summary>
/// Код режима выхода из запуска из соответствующий секции на вкладке «Логика».
/// </summary>
public enum AZ_STOP_MODE : short
{
	/// <summary>
	/// Zero means not set. The stop modes follow as 1 to 3.
	/// </summary>
	AZ_STOP_NA = 0,
	AZ_STOP_BY_TAG,
	AZ_STOP_DEFAULT,
	AZ_STOP_BY_SOFT_START
	,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	ASM_SMART = AZ_STOP_BY_TAG,
	ASM_DEFAULT_OUT = AZ_STOP_DEFAULT,
};


/// <summary>
/// Код типа статуса загрузчика (на вкладке «Диагностика»).
/// </summary>
public enum BOOT_STATE_TYPE : short
{
	/// <summary>
	/// Two request commands share this enum with the states. The states count up from 0 to 34, so
	/// they stay clear of 0xEE and 0xFF only while fewer than 0xEE states exist.
	/// </summary>
	BOOT_CMD_UPD_REQ = 0xFF,
	BOOT_CMD_NOUPD_REQ = 0xEE,
	BOOT_STATE_BOOT_UPD_COMPLETE = 0,
	BOOT_STATE_ERR_WRONG_EXT_FLASH_ID,
	BOOT_STATE_ERR_RCC_CLOCK_CONFIG,
	BOOT_STATE_ERR_RCC_OSC_CONFIG,
	BOOT_STATE_ERR_SPI_INIT,
	BOOT_STATE_ERR_DMA_INIT,
	BOOT_STATE_ERR_SPI_SHORT_BUFFER,
	BOOT_STATE_ERR_SPI_NULL_BUFFER,
	BOOT_STATE_ERR_EXTFL_PAGE_BOUND,
	BOOT_STATE_ERR_EXTFL_ADDRESS_BOUND,
	BOOT_STATE_ERR_EXTFL_NULL_DATA,
	BOOT_STATE_ERR_EXTFL_SIZE_ISNT_INRANGE,
	BOOT_STATE_ERR_SIP_NOT_ALIGNED_BLOCK,
	BOOT_STATE_ERR_FW_TOO_LARGE,
	BOOT_STATE_ERR_DECRYPTED_CRC32_NONVALID,
	BOOT_STATE_ERR_SIPHASH_NONVALID,
	BOOT_STATE_ERR_SIPHASH_DECRYPT_CRC32_NONVALID,
	BOOT_STATE_ERR_DEVICETYPE_NONVALID,
	BOOT_STATE_ERR_FWHDR_FOPEN_RET,
	BOOT_STATE_ERR_FWHDR_FREAD_RET,
	BOOT_STATE_ERR_FWHDR_FCLOSE_RET,
	BOOT_STATE_ERR_FWHDR_FREAD_WRONG_BYTES_NUM,
	BOOT_STATE_ERR_META_FOPEN_RET,
	BOOT_STATE_ERR_META_FREAD_RET,
	BOOT_STATE_ERR_META_FCLOSE_RET,
	BOOT_STATE_ERR_META_FLSEEK_RET,
	BOOT_STATE_ERR_META_FREAD_WRONG_BYTES_NUM,
	BOOT_STATE_ERR_FWFILE_NAME_FOPEN_RET,
	BOOT_STATE_ERR_FWFILE_NAME_FREAD_RET,
	BOOT_STATE_ERR_FWFILE_NAME_FCLOSE_RET,
	BOOT_STATE_ERR_ENTRY_BLOCK_LOAD_FAIL,
	BOOT_STATE_ERR_PROGFW_UNALIGNED_PREFIX,
	BOOT_STATE_ERR_NONVALID_APPL_VECTORS,
	BOOT_STATE_ERR_FW_HEADER_REVISION_NONVALID,
	BOOT_STATE_ERR_FW_METADATA_REVISION_NONVALID,
	// Names the device protocol of DORNEVAN.Bussiness uses: the boot mode asked with an STM reboot
	BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_APP = BOOT_CMD_NOUPD_REQ,
	BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_FS_APP = BOOT_CMD_UPD_REQ,
	BOOT_MODE_BOOT_START_IMMEDIATE = 0xF0,
	BOOT_MODE_BOOT_START_DORMANT = 0xF1,
	BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_NONE = 0xF2,
	bsApp = BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_APP,
	bsIsp = BOOT_MODE_BOOT_START_IMMEDIATE,
};


/// <summary>
/// Код типа триггера буззера из соответствующий секции на вкладке «Логика».
/// </summary>
public enum BUZZ_TRG_TYPE : short
{
	/// <summary>
	/// Zero means no trigger. HILO (3) is its own code, not LO and HI combined.
	/// </summary>
	BUZZ_TRG_NA = 0,
	BUZZ_TRG_LO,
	BUZZ_TRG_HI,
	BUZZ_TRG_HILO,
	// Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
	BTT_LO = BUZZ_TRG_LO,
	BTT_HI = BUZZ_TRG_HI,
	BTT_HILO = BUZZ_TRG_HILO,
};

/// <summary>
/// Тип внешнего события, вызывающего какое-либо действие, на вкладке «Логика».
/// </summary>
public enum CAN_CTL_FUNC_TYPE : short
{
	/// <summary>
	/// START is an alias of WU (1), declared before WU. Both names give the same value, so a switch
	/// cannot hold cases for both.
	/// </summary>
	CAN_CTL_NULL = 0,
	CAN_CTL_START = CAN_CTL_WU,
	/// <summary>
	/// Пробуждение охранной системы (выход из скрытого режима).
	/// </summary>
	CAN_CTL_WU = 1,
	CAN_CTL_WU_ADD,
	/// <summary>
	/// Постановка на охрану (Выход из пассивного режима).
	/// </summary>
	CAN_CTL_LOCK,
	/// <summary>
	/// Снятие с охраны (Выход из пассивного режима).
	/// </summary>
	CAN_CTL_UNLOCK,
	CAN_CTL_LOCK_ARM,
	CAN_CTL_UNLOCK_DISARM,
	CAN_CTL_HAZARD_1_BLINK,
	CAN_CTL_HAZARD_1_BLINK_ARM,
	CAN_CTL_DRIVER_DOOR_UNLOCK,
	CAN_CTL_DRIVER_DOOR_UNLOCK_DISARM,
	CAN_CTL_OPEN_TRUNK,
	CAN_CTL_WINDOWS_CLOSE,
	CAN_CTL_WC_STOP,
	CAN_CTL_WINDOWS_OPEN,
	CAN_CTL_STOPLIGTH_ON,
	CAN_CTL_STOPLIGTH_OFF,
	CAN_CTL_SEATHEAT_ON,
	CAN_CTL_SEATHEAT_OFF,
	CAN_CTL_MIRRORS_CLOSE,
	CAN_CTL_MIRRORS_OPEN,
	CAN_CTL_MIRROR_R_DOWN,
	CAN_CTL_MIRROR_R_DEFAULT_SET,
	CAN_CTL_AFTER_ENGINE_START,
	CAN_CTL_AFTER_ENGINE_FINISH,
	CAN_CTL_ENGINE_START_LEARN,
	/// <summary>
	/// Выдача команды разрешения запуска двигателя («зажигание готово»/«стартер готов»).
	/// </summary>
	CAN_CTL_ENGINE_START,
	/// <summary>
	/// Выдача команды останова двигателя.
	/// </summary>
	CAN_CTL_ENGINE_STOP,
	CAN_CTL_ENGINE_BLOCK,
	CAN_CTL_ENGINE_START_BLOCK,
	CAN_CTL_VALID_BLINK,
	CAN_CTL_HORN,
	CAN_CTL_WARNING_EXTERN,
	CAN_CTL_WARNING_INBOARD,
	CAN_CTL_INNER_WORK_INTERMODULE,
	CAN_CTL_OBD_DIAGN_SCAN,
	CAN_CTL_ECO_MODE,
	/// <summary>
	/// Equals 37, one past the last action, so new actions go before it to keep it a count.
	/// </summary>
	CAN_CTL_COUNT
};

/// <summary>
/// Идентификатор параметра.
/// </summary>
public enum CAN_STS_FUNC : short
{
	/// <summary>
	/// Values here have gaps and explicit anchors, so a member's number comes only from the nearest
	/// anchor above it. Inserting a member shifts every value up to the next anchor.
	/// </summary>
	CAN_STS_NA = 0,

	/// <summary>
	/// Values 1 and 2 are unused. The gyro codes take 3 to 6.
	/// </summary>
	GYRO_CMD_SHOCK2 = 3,
	GYRO_CMD_SHOCK1,
	GYRO_CMD_ROLL,
	/// <summary>
	/// Информация с3х-мерного датчика наклона о состоянии угла наклона выше заданного порога.
	/// </summary>
	GYRO_CMD_SLOPE,
	/// <summary>
	/// Pinned at 9, leaving 7 and 8 unused. The run ends with PARK at 21.
	/// </summary>
	CAN_STS_DRIVER_DOOR = 9,
	CAN_STS_PASS_DOOR,
	CAN_STS_R_LEFT_DOOR,
	CAN_STS_R_RIGHT_DOOR,
	CAN_STS_TRUNK,
	CAN_STS_HOOD,
	/// <summary>
	/// Вход СБ: Ключ в замке искр. зажигания.
	/// </summary>
	CAN_STS_KEY_IN_HOLE,
	CAN_STS_ACC,
	CAN_STS_IGN,
	CAN_STS_STARTER,
	CAN_STS_ALARM,
	CAN_STS_BRAKE_PEDAL,
	CAN_STS_PARK,
	/// <summary>
	/// Pinned at 23, leaving 22 unused. The run ends with MARKER_LIGHT at 30.
	/// </summary>
	CAN_STS_LOCK = 23,
	CAN_STS_HAZARD_LIGHT,
	CAN_STS_CMD_OPEN_TRUNK,
	CAN_STS_CMD_ARM,
	CAN_STS_CMD_DISARM,
	CAN_STS_PANIC,
	CAN_STS_LONG_PRESSED_ALARM,
	CAN_STS_TAG,
	CAN_STS_MARKER_LIGHT,
	/// <summary>
	/// Buttons take 32 to 131 (BTN_0 to BTN_99). 132 to 254 stay unused up to BTN_END.
	/// </summary>
	CAN_STS_BTN_0 = 32,
	CAN_STS_BTN_1,
	CAN_STS_BTN_2,
	CAN_STS_BTN_3,
	CAN_STS_BTN_4,
	CAN_STS_BTN_5,
	CAN_STS_BTN_6,
	CAN_STS_BTN_7,
	CAN_STS_BTN_8,
	CAN_STS_BTN_9,
	CAN_STS_BTN_10,
	CAN_STS_BTN_11,
	CAN_STS_BTN_12,
	CAN_STS_BTN_13,
	CAN_STS_BTN_14,
	CAN_STS_BTN_15,
	CAN_STS_BTN_16,
	CAN_STS_BTN_17,
	CAN_STS_BTN_18,
	CAN_STS_BTN_19,
	CAN_STS_BTN_20,
	CAN_STS_BTN_21,
	CAN_STS_BTN_22,
	CAN_STS_BTN_23,
	CAN_STS_BTN_24,
	CAN_STS_BTN_25,
	CAN_STS_BTN_26,
	CAN_STS_BTN_27,
	CAN_STS_BTN_28,
	CAN_STS_BTN_29,
	CAN_STS_BTN_30,
	CAN_STS_BTN_31,
	CAN_STS_BTN_32,
	CAN_STS_BTN_33,
	CAN_STS_BTN_34,
	CAN_STS_BTN_35,
	CAN_STS_BTN_36,
	CAN_STS_BTN_37,
	CAN_STS_BTN_38,
	CAN_STS_BTN_39,
	CAN_STS_BTN_40,
	CAN_STS_BTN_41,
	CAN_STS_BTN_42,
	CAN_STS_BTN_43,
	CAN_STS_BTN_44,
	CAN_STS_BTN_45,
	CAN_STS_BTN_46,
	CAN_STS_BTN_47,
	CAN_STS_BTN_48,
	CAN_STS_BTN_49,
	CAN_STS_BTN_50,
	CAN_STS_BTN_51,
	CAN_STS_BTN_52,
	CAN_STS_BTN_53,
	CAN_STS_BTN_54,
	CAN_STS_BTN_55,
	CAN_STS_BTN_56,
	CAN_STS_BTN_57,
	CAN_STS_BTN_58,
	CAN_STS_BTN_59,
	CAN_STS_BTN_60,
	CAN_STS_BTN_61,
	CAN_STS_BTN_62,
	CAN_STS_BTN_63,
	CAN_STS_BTN_64,
	CAN_STS_BTN_65,
	CAN_STS_BTN_66,
	CAN_STS_BTN_67,
	CAN_STS_BTN_68,
	CAN_STS_BTN_69,
	CAN_STS_BTN_70,
	CAN_STS_BTN_71,
	CAN_STS_BTN_72,
	CAN_STS_BTN_73,
	CAN_STS_BTN_74,
	CAN_STS_BTN_75,
	CAN_STS_BTN_76,
	CAN_STS_BTN_77,
	CAN_STS_BTN_78,
	CAN_STS_BTN_79,
	CAN_STS_BTN_80,
	CAN_STS_BTN_81,
	CAN_STS_BTN_82,
	CAN_STS_BTN_83,
	CAN_STS_BTN_84,
	CAN_STS_BTN_85,
	CAN_STS_BTN_86,
	CAN_STS_BTN_87,
	CAN_STS_BTN_88,
	CAN_STS_BTN_89,
	CAN_STS_BTN_90,
	CAN_STS_BTN_91,
	CAN_STS_BTN_92,
	CAN_STS_BTN_93,
	CAN_STS_BTN_94,
	CAN_STS_BTN_95,
	CAN_STS_BTN_96,
	CAN_STS_BTN_97,
	CAN_STS_BTN_98,
	CAN_STS_BTN_99,
	CAN_STS_BTN_END = 255,
	/// <summary>
	/// Starts a new run at 256, just past BTN_END. It ends with SUNROOF at 268.
	/// </summary>
	CAN_STS_LOW_BEAM = 256,
	CAN_STS_HIGH_BEAM,
	CAN_STS_SEATBELT,
	CAN_STS_GEARBOX_R,
	CAN_STS_GEARBOX_P,
	CAN_STS_GEARBOX_N,
	CAN_STS_GEARBOX_D,
	CAN_STS_CMD_ENGINE_START,
	CAN_STS_CMD_ENGINE_STOP,
	DIAG_BLINK_REQUEST,
	CAN_STS_REPASS_ENTRY,
	CAN_STS_WINDOWS,
	CAN_STS_SUNROOF,
	/// <summary>
	/// Pinned at 270, leaving 269 unused. The run ends with KEY_IN_DOOR at 280.
	/// </summary>
	CAN_STS_ACCEL_FOR_MOVING = 270,
	ESB_FUNC_USE,
	CAN_STS_BUS_SHORT,
	CAN_STS_BUS_BLOCK,
	ADD_ENGINE_BLOCK_PARAM,
	ADD_MIRR_DOWN_PARAM,
	EB_ESB_ACTIV,
	KEY_WRITE_TRY,
	CAN_STS_ESB_AFTER_EB,
	CAN_STS_BTN_START_STOP,
	CAN_STS_KEY_IN_DOOR,
	/// <summary>
	/// Pinned at 281, which the run before it would also reach, so this anchor only holds the value
	/// fixed.
	/// </summary>
	DISCR_STS_AIGN_PIN = 281,
	DISCR_STS_SETT_PIN,
	DISCR_STS_RF_AUTH_PIN,
	DISCR_STS_USR_PIN,
	DISCR_STS_USR_PUP_PIN,
	DISCR_STS_OUT1_PIN,
	DISCR_STS_OUT2_PIN,
	DISCR_STS_LIN1_PIN,
	DISCR_STS_LIN2_PIN,
	DISCR_STS_LIN1_PUP_PIN,
	DISCR_STS_LIN2_PUP_PIN,
	ANALOG_VB,
	/// <summary>
	/// These take 293 to 326 in the same order as the CAN_CTL_FUNC_TYPE actions WU to
	/// INNER_WORK_INTERMODULE, so each one equals that action's value plus 292. For example, WU is
	/// 293 = 1 + 292.
	/// </summary>
	CAN_FSM_STS_WU,
	CAN_FSM_STS_WU_ADD,
	CAN_FSM_STS_LOCK,
	CAN_FSM_STS_UNLOCK,
	CAN_FSM_STS_LOCK_ARM,
	CAN_FSM_STS_UNLOCK_DISARM,
	CAN_FSM_STS_HAZARD_1_BLINK,
	CAN_FSM_STS_HAZARD_1_BLINK_ARM,
	CAN_FSM_STS_DRIVER_DOOR_UNLOCK,
	CAN_FSM_STS_DRIVER_DOOR_UNLOCK_DISARM,
	CAN_FSM_STS_OPEN_TRUNK,
	CAN_FSM_STS_WINDOWS_CLOSE,
	CAN_FSM_STS_WC_STOP,
	CAN_FSM_STS_WINDOWS_OPEN,
	CAN_FSM_STS_STOPLIGTH_ON,
	CAN_FSM_STS_STOPLIGTH_OFF,
	CAN_FSM_STS_SEATHEAT_ON,
	CAN_FSM_STS_SEATHEAT_OFF,
	CAN_FSM_STS_MIRRORS_CLOSE,
	CAN_FSM_STS_MIRRORS_OPEN,
	CAN_FSM_STS_MIRROR_R_DOWN,
	CAN_FSM_STS_MIRROR_R_DEFAULT_SET,
	CAN_FSM_STS_AFTER_ENGINE_START,
	CAN_FSM_STS_AFTER_ENGINE_FINISH,
	CAN_FSM_STS_ENGINE_START_LEARN,
	CAN_FSM_STS_ENGINE_START,
	CAN_FSM_STS_ENGINE_STOP,
	CAN_FSM_STS_ENGINE_BLOCK,
	CAN_FSM_STS_ENGINE_START_BLOCK,
	CAN_FSM_STS_VALID_BLINK,
	CAN_FSM_STS_HORN,
	CAN_FSM_STS_WARNING_EXTERN,
	CAN_FSM_STS_WARNING_INBOARD,
	CAN_FSM_STS_INNER_WORK_INTERMODULE,
	CAN_AZ_IGN1_ON_READY,
	EXTERNAL_BYPASS_ON_READY,
	CAN_AZ_STARTER_ON_READY,
	HL_ANALOG_AJAR_SWITCH,
	OPEN_GATE,
	CLOSE_GATE,
	/// <summary>
	/// Pinned at 335. CLOSE_GATE ends at 332, so 333 and 334 are unused.
	/// </summary>
	PIN_CODE_STS = 335,
	CAN_FSM_STS_IGN_SUPPORT_START,
	CAN_FSM_STS_IGN_SUPPORT_STOP,
	CAN_STS_CLUTCH_PEDAL,
	CAN_ENGINE_START_READY,
	CAN_FSM_STS_PROGRAM_NEUTRAL_FINISH,
	CAN_STS_STD_AST_MOVE,
	CAN_STS_STD_AST,
	CAN_STS_FL_WINDOW,
	CAN_STS_FR_WINDOW,
	CAN_STS_RL_WINDOW,
	CAN_STS_RR_WINDOW,
	CAN_STS_GEARBOX_SHIFT,
	CAN_STS_ECO,
	CAN_STS_READY,
	/// <summary>
	/// Pinned at 369. READY ends at 349, so 350 to 368 are unused.
	/// </summary>
	CAN_FSM_STS_ECO_MODE = 369,
	CAN_FSM_STS_SOFT_START,
	/// <summary>
	/// Equals 371, one past the highest code, not the number of members, because of the gaps above.
	/// </summary>
	CAN_STS_CNT
};
