/*
 * Request to reset device settings, with the reset chosen by Flags, which stays settable after
 * creation while the timing and retry options are init-only; progress is reported through an empty
 * progress type.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public sealed class ResetDeviceSettingsRequest : IDeviceRequestWithProgress<ResetDeviceSettingsProgress> {
	public ResetDeviceSettingsFlags       Flags        { get; set; }
	public TimeSpan?                      Timeout      { get; init; }
	public int?                           MaxRetryCount{ get; init; }
	public DeviceTimings                  DeviceTimings { get; init; }
	public object?                        DebugData    { get; set; }
	public string?                        DebugDescription { get; set; }
}

public sealed class ResetDeviceSettingsProgress : IDeviceProgress {
}
