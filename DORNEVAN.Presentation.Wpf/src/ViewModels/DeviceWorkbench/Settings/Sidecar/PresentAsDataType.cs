/*
 * How a setting's value is presented in the view; ISettingDetails.Type reports one of these
 * members.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public enum PresentAsDataType
{
    String,
    MinMaxList,
    List,
    SimpleList,
    Trigger,
    BooleanTrigger,
    DynamicBooleanTrigger,
    TimeSpan,
    Information,
    DateTime,
    Timestamp,
    NumericVersion,
    NumericVersionBytesFlipped,
    FirmwarePreambule,
    SecondsFromMilliseconds,
    PanicButtonState
}
