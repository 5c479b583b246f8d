/*
 * Handles a classic flashing request by asking the legacy factory for a flashing service and
 * handing the request and cancellation token to that service's RunAsync, whose result is returned
 * as is.
 */
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    internal sealed class FlashDeviceClassicHandler([NotNull] LegacyFlashingServiceFactory factory) : IQueryHandler<FlashDeviceClassicRequest, Result>
    {
        private readonly LegacyFlashingServiceFactory factory= factory ?? throw new ArgumentNullException(nameof(factory));

        public ValueTask<Result> HandleAsync([NotNull] FlashDeviceClassicRequest request, CancellationToken cancellationToken = default)
        {
            Result<Services.Flashing.BaseLegacyFlashingService> service = factory.TryCreateService();
            // When the factory fails, its exception is wrapped in an error result and no flashing
            // is attempted.
            if (!service)
                return Result.Error(service.Exception);

            return service.Value.RunAsync(request, cancellationToken);
        }
    }
}
