namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum SosButtonMode
{
    Training,
    Clear
}
