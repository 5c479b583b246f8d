namespace Author.GlobalConf
{
    /// <summary>
    /// How the door lock is driven. 0 (NA) means not chosen.
    /// </summary>
    public enum DOOR_LOCK_MODE_TYPE : short
    {
        DOOR_LOCK_MODE_NA = 0x00000000,
        DOOR_LOCK_MODE_CAN = 0x00000001,
        DOOR_LOCK_MODE_DISCR = 0x00000002,
        DOOR_LOCK_MODE_ALTERNATE = 0x00000003,
        // Names DORNEVAN.Presentation.Wpf's settings screen (SettingsFactory, setting sidecars) uses
        DLM_NONE = DOOR_LOCK_MODE_NA,
        DLM_CAN = DOOR_LOCK_MODE_CAN,
        DLM_DISCRETE = DOOR_LOCK_MODE_DISCR,
        DLM_ALTERNATE = DOOR_LOCK_MODE_ALTERNATE,
    }
}
