namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
}
