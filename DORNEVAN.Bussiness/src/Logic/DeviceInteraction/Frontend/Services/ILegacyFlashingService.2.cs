/*
 * Declares an internal asynchronous contract for classic device flashing that takes one request
 * and returns a Result.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

/// <summary>
/// Сервис классической перепрошивки
/// </summary>
internal interface ILegacyFlashingService
{
    /// <summary>
    /// Omitting ct passes a default token, which never requests cancellation.
    /// </summary>
    ValueTask<Result> RunAsync([NotNull] FlashDeviceClassicRequest request, CancellationToken ct = default);
}
