// Left out of the build (see README): the first commit's GlobalConfLib.2.cs (now GlobalConfLib.CodesAndParams.cs) declared these four enums beside
// the copies in GlobalConfLib.cs (AUTH_MODE_TYPE, AVB_MODE_TYPE, AZ_ENGINE_TYPE) and Structures.cs (HB_CTL_MODE_TYPE)
// with other members and values; the callers use the other copies.
namespace Author.GlobalConf
{
    public enum AUTH_MODE_TYPE : short
    {
        AUTH_MODE_NA = 0,
        AUTH_MODE_UART = 1,
        AUTH_MODE_GSM_ONLY = 2,
        AUTH_MODE_RESIST = 3,
        AUTH_MODE_EXT_PIN = 4,
        /// <summary>
        /// Jumps from 4 to 8; the values 5 to 7 have no member.
        /// </summary>
        AUTH_MODE_FORCE_BLOCK = 8,
    }
    public enum AVB_MODE_TYPE : short
    {
        NA,
        OFF,
        START_ONLY,
        ON_OFF
    }
    public enum HB_CTL_MODE_TYPE : short
    {
        NA,
        OFF,
        T1_T2,
        T1_T2_DELAY
    }
    public enum AZ_ENGINE_TYPE : short
    {
        AZ_ENGINE_TYPE_gasoline = 0,
        AZ_ENGINE_TYPE_diesel = 1
    }
}
