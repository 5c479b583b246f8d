/*
 * Carries the per-call options for a device request: an optional timeout, an optional retry cap,
 * device timings and debug fields, either on their own or next to a typed Input.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public sealed class CommandArguments : IDeviceRequest {
	/// <summary>
	/// One shared instance; its init-only options are fixed, but DebugData and DebugDescription
	/// have setters, so writing them through Default changes what every user of Default sees.
	/// </summary>
	public static CommandArguments Default { get; } = new();

	public TimeSpan?          Timeout     { get; init; }
	public int?               MaxRetryCount{ get; init; }
	public DeviceTimings      DeviceTimings { get; init; }
	public object?             DebugData    { get; set; }
	public string?             DebugDescription { get; set; }
}

public sealed class CommandArguments<T> : IDeviceRequest {
	public required T  Input { get; init; }

	public TimeSpan?          Timeout     { get; init; }
	public int?               MaxRetryCount{ get; init; }
	public DeviceTimings      DeviceTimings { get; init; }
	public object?             DebugData    { get; set; }
	public string?             DebugDescription { get; set; }

	public static CommandArguments<T> CreateDefault(T input)
		=> new(){
			Input = input,
		};
}
