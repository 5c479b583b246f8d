/*
 * Request that starts autostart training with only the common call options and no parameters,
 * paired with an empty progress type for reports while it runs.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public sealed class AutostartTrainingStart : IDeviceRequestWithProgress<AutostartTrainingProgress> {
	public TimeSpan?          Timeout     { get; init; }
	public int?               MaxRetryCount{ get; init; }
	public DeviceTimings      DeviceTimings { get; init; }
	public object?             DebugData    { get; set; }
	public string?             DebugDescription { get; set; }
}

public sealed class AutostartTrainingProgress : IDeviceProgress {
}
