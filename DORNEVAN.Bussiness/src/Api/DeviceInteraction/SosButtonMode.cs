namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum SosButtonMode
{
    Training,
    Clear,
    // Names the handler and DORNEVAN.Presentation.Wpf use
    Cleaning = Clear,
    Reset = Clear,
    Learning = Training,
}
