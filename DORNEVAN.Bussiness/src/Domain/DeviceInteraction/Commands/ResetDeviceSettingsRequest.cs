/*
 * Request to reset device settings; Flags chooses what is reset, and progress is reported as
 * ResetDeviceSettingsProgress.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class ResetDeviceSettingsRequest : IDeviceRequestWithProgress<ResetDeviceSettingsProgress>
	{
		/// <summary>
		/// Unlike the option properties, Flags can be changed after construction.
		/// </summary>
		public ResetDeviceSettingsFlags Flags { get; set; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
		public ResetDeviceSettingsRequest()
		{
		}
	}
}
