/*
 * Progress marker for device-settings reset requests; it carries no data.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class ResetDeviceSettingsProgress : IDeviceProgress
	{
		public ResetDeviceSettingsProgress()
		{
		}
	}
}
