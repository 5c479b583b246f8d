/*
 * Request that starts autostart training and reports AutostartTrainingProgress; apart from the
 * shared timeout, retry, timing and debug options, it carries no input.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class AutostartTrainingStart : IDeviceRequestWithProgress<AutostartTrainingProgress>
	{
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
		public AutostartTrainingStart()
		{
		}
	}
}
