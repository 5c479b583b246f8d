/*
 * Progress marker for autostart training requests; it carries no data.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class AutostartTrainingProgress : IDeviceProgress
	{
		public AutostartTrainingProgress()
		{
		}
	}
}
