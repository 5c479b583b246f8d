/*
 * Details for a read-only information entry that shows an icon and a fixed text. Type is always
 * Information, nothing is read from the device, and Cleanup has nothing to release.
 */
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class TextSettingsDetails : ISettingDetails
	{
		public PresentAsDataType Type => PresentAsDataType.Information;

		public InformationIcon Icon { get; }

		public string Text { get; }

		public TextSettingsDetails(InformationIcon icon, string text)
		{
			Icon = icon;
			Text = text;
		}

		public Task DownloadFromDevice(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct)
		{
			return Task.CompletedTask;
		}

		public void Cleanup()
		{
		}
	}
}
