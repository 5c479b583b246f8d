/*
 * Reads a setting from the device, and writes raw input bytes to it, through the mediator; each
 * direction returns an InteropResult.
 */
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public interface ISettingDeviceInteroperability
{
    Task<InteropResult> FromDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct);

    Task<InteropResult> ToDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, byte[] input, CancellationToken ct);
}
