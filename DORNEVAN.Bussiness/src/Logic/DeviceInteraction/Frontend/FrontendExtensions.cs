using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Members the handlers call on types that lack them.
/// </summary>
internal static class FrontendExtensions
{
    extension(DEVICE self)
    {
        public bool isNRFOnlyDevice() => new DeviceTypeIdentity(self).IsDeviceNRFOnly();
    }
}
