namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum SosButtonMode
{
    Training,
    Clear,
    // Names the handler and 013 use
    Cleaning = Clear,
    Reset = Clear,
    Learning = Training,
}
