/*
 * Returns the current device's properties by handing back the session's device object itself as
 * IDeviceProperties. No device I/O happens, and every outcome is a completed ValueTask.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;
using Common = DORNEVAN.Common;

internal sealed class DevicePropertiesHandler : IQueryHandler<Api.DevicePropertiesRequest, Common.Result<IDeviceProperties>>
{
	private readonly IglaConnectionManager connectionManager;

	public DevicePropertiesHandler(IglaConnectionManager connectionManager)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

    public ValueTask<Common.Result<IDeviceProperties>> HandleAsync(Api.DevicePropertiesRequest request, CancellationToken ct = default)
    {
      var sessionResult = this.connectionManager.SessionFromCurrentDevice();
      // Two different failures are possible: no session passes on the session error, while a
      // session without a device gives an invalid-operation result.
      if (!sessionResult)
      {
          return ValueTask.FromResult(Common.Result.Error<IDeviceProperties>(sessionResult.Exception!));
      }

      var session = sessionResult.Value;
      var device = session.Device;
      if (device is null)
      {
          return ValueTask.FromResult(Common.Result.InvalidOperation<IDeviceProperties>("Current device is null"));
      }

      // No separate properties object is built; the device held by the session is what the caller
      // receives.
      return ValueTask.FromResult(Common.Result.Ok<IDeviceProperties>(device));
    }
}
