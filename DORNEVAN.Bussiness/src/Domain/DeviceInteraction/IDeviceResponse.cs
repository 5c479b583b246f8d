namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Reply of a device request (see <see cref="IDeviceRequest"/>).
/// </summary>
public interface IDeviceResponse
{
}

/// <summary>
/// Progress reported while a <see cref="IDeviceRequestWithProgress{TProgress}"/> runs.
/// </summary>
public interface IDeviceProgress
{
}

/// <summary>
/// Device request that reports its progress as <typeparamref name="TProgress"/>.
/// </summary>
public interface IDeviceRequestWithProgress<TProgress> : IDeviceRequest where TProgress : IDeviceProgress
{
}
