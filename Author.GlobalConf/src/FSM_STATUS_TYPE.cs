/*
 * NA, at zero, is the default value. NONE is a separate code, 1.
 */
namespace Author.GlobalConf
{
    public enum FSM_STATUS_TYPE : short
    {
        STATE_MACHINE_NA = 0x00000000,
        STATE_MACHINE_NONE = 0x00000001,
        STATE_MACHINE_WORK = 0x00000002,
        STATE_MACHINE_WORK_NOT_ACTIV = 0x00000003,
        STATE_MACHINE_RELEASE = 0x00000004,
        STATE_MACHINE_DELAYED_START = 0x00000005,
    }
}
