namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

/// <summary>
/// Marks the requests that flash a device (classic, StmX, PlatformX); the flashing services take
/// only these.
/// </summary>
public interface IFlashDeviceRequestMarker
{
}
