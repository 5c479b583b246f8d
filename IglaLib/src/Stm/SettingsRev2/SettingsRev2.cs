/*
 * Holds only named constants for a settings parameter set: parameter identifiers, access flags and
 * value kinds, with no logic attached.
 */
namespace IglaLib.Stm.SettingsRev2
{
    public enum SettingsId
    {
        PARAM_ID_NA = 2047,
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
        PARAM_ID_SERVICE_MODE = 13,
        PARAM_ID_HL1_ID = 14,
        PARAM_ID_HL2_ID = 15,
        PARAM_ID_AEB_TEST = 16,
        PARAM_ID_TOR1_ID = 17,
        PARAM_ID_GSM1_ID = 18,
        PARAM_ID_ASTRT1_ID = 19,
        /// <summary>
        /// Equals the number of ids listed from 0 to 19, one past the highest of them.
        /// </summary>
        PARAM_ID_COUNT = 20,
    }

    public enum SettingsSecureFlag
    {
        PARAM_SECURE = 0,
        PARAM_RO = 1,
        PARAM_RW = 2,
        PARAM_DEL = 3,
    }

    public enum SettingsState
    {
        PARAM_NA = 0,
        PARAM_ACTIV,
        PARAM_NOT_ACTIV,
        /// <summary>
        /// Values continue implicitly from PARAM_NA = 0, so this is 3 and the sized kinds below run
        /// 4 to 7.
        /// </summary>
        PARAM_BLB_t,
        PARAM_8_t,
        PARAM_16_t,
        PARAM_32_t,
        PARAM_64_t
    }
}
