/*
 * Details of one setting: its presentation type, a download of its value from the device through
 * the mediator, and cleanup.
 */
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public interface ISettingDetails
{
    PresentAsDataType Type { get; }

    Task DownloadFromDevice(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct);

    void Cleanup();
}
