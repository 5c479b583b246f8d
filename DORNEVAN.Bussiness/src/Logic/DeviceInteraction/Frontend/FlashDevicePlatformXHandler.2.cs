/*
 * Handles the PlatformX flash request by asking the PlatformX flashing service factory for a
 * service and handing the whole run to it. If no service can be created, the factory's exception
 * comes back as an error result and nothing starts.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class FlashDevicePlatformXHandler : IQueryHandler<FlashDevicePlatformXRequest, Result>
{
	private readonly PlatformXFlashingServiceFactory factory;

	public FlashDevicePlatformXHandler([NotNull] PlatformXFlashingServiceFactory factory)
		=> this.factory = factory ?? throw new ArgumentNullException(nameof(factory));

	public ValueTask<Result> HandleAsync(
		[NotNull] FlashDevicePlatformXRequest request,
		CancellationToken cancellationToken = default)
	{
		var result = this.factory.TryCreateService();
		// The result converts to bool for success; on success the service's task is returned as
		// is, so its outcome, cancellation included, reaches the caller unchanged.
		return result
			? result.Value.RunAsync(request, cancellationToken)
			: Result.Error(result.Exception);
	}
}
