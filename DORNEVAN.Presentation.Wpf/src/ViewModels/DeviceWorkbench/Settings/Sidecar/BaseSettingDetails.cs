/*
 * Base for setting details that fixes a presentation type and a converter at construction. Neither
 * value is checked, so a null converter is stored as given.
 */
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public abstract class BaseSettingDetails : ISettingDetails
	{
		public PresentAsDataType Type { get; }

		public ISettingsHelperConverter Converter { get; }

		protected BaseSettingDetails(PresentAsDataType type, ISettingsHelperConverter converter)
		{
			Type = type;
			Converter = converter;
		}

		/// <summary>
		/// Nothing is fetched from the device: the returned task is already complete, and Cleanup
		/// likewise has nothing to release.
		/// </summary>
		public Task DownloadFromDevice(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct)
		{
			return Task.CompletedTask;
		}

		public void Cleanup()
		{
		}
	}
}
