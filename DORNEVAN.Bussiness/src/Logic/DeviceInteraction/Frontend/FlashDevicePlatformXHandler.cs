/*
 * Handles a PlatformX flashing request by asking the factory for a PlatformX flashing service and
 * passing the request and cancellation token straight to its RunAsync.
 */
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services.Flashing;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    internal sealed class FlashDevicePlatformXHandler([NotNull] PlatformXFlashingServiceFactory factory) : IQueryHandler<FlashDevicePlatformXRequest, Result>
    {
        private readonly PlatformXFlashingServiceFactory factory = factory ?? throw new ArgumentNullException(nameof(factory));

        public ValueTask<Result> HandleAsync([NotNull] FlashDevicePlatformXRequest request, CancellationToken cancellationToken = default)
        {
            Result<BasePlatformXFlashingService> service = factory.TryCreateService();
            // If the factory cannot create a service, its exception becomes an error result and
            // RunAsync is never called.
            if (!service)
                return Result.Error(service.Exception);

            return service.Value.RunAsync(request, cancellationToken);
        }
    }
}
