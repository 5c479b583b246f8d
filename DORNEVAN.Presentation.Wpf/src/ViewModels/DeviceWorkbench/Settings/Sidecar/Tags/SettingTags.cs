namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

/// <summary>
/// Marks a setting that is looked up on its own (the alarm button); None for the rest.
/// </summary>
public enum SettingTags
{
    None,
    AlarmButtonTag,
}

/// <summary>
/// Which group of the settings screen a collection of settings forms.
/// </summary>
public enum SettingCollectionTags
{
    GenericReadOnly,
    GenericReadWrite,
    GenericAdvancedReadOnly,
    IglaxAutostartGroup,
    IglaxGSMGroup,
    IglaxComfortGroup,
    IglaxAlarmingGroup,
    IglaxKeylessGroup,
    IglaxImmoGroup,
    IglaxMiscGroup,
}
