/*
 * Flashing service contract, generic over the request type and limited to
 * IFlashDeviceRequestMarker types; RunAsync returns a Result, and its request parameter is
 * annotated NotNull.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

interface ILegacyFlashingService<TFlashDeviceRequest>
    where TFlashDeviceRequest : IFlashDeviceRequestMarker
{
    ValueTask<Result> RunAsync([NotNull] TFlashDeviceRequest request, CancellationToken ct = default);
}
