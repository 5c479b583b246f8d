/*
 * Detaches from the current device by asking the connection manager to swap to no device. A failed
 * swap is logged at debug level and then returned to the caller unchanged, so detaching when
 * nothing is attached still surfaces as a failed result.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;
using DORNEVAN.Common;
using Microsoft.Extensions.Logging;
using DORNEVAN.Common.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;

internal sealed class DetachFromDeviceHandler : IQueryHandler<Api.DetachFromDeviceRequest, Result>
{
	private readonly IglaConnectionManager connectionManager;
	private readonly ILogger<DetachFromDeviceHandler> logger;

	public DetachFromDeviceHandler(IglaConnectionManager connectionManager, ILogger<DetachFromDeviceHandler> logger)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
		this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async ValueTask<Result> HandleAsync(Api.DetachFromDeviceRequest request, CancellationToken ct = default)
	{
		// Passing null is how this handler clears the current device. The log message below reads
		// a failed result as there having been no session to close.
		var result = await this.connectionManager.SwapDeviceAsync(null);
		if (!result)
		{
			this.logger.ZeroLogDebug("Session is not even created, so nothing to close/dispose");
		}

		return result;
	}
}
