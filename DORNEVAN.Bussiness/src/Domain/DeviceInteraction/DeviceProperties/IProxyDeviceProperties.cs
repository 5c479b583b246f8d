/*
 * Device property set that can be refreshed from another instance and disposed.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public interface IProxyDeviceProperties : IDeviceProperties, IDisposable
{
    void UpdateFromDeviceProperties(IDeviceProperties deviceProperties);
}
