/*
 * Requests to read one parameter from a destination on the device, with the shared timeout, retry,
 * timing and debug options.
 */
using Author.GlobalConf;
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class SettingReadRequest : ISettingReadRequest
	{
		public required DEST_CODE Destination { get; init; }
		public required PARAM_ID Parameter { get; init; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
	}

	/// <summary>
	/// TStruct appears in no member, so it only tags the request with the type the caller expects
	/// back.
	/// </summary>
	public sealed class SettingReadRequest<TStruct> : ISettingReadRequest
	{
		public required DEST_CODE Destination { get; init; }
		public required PARAM_ID Parameter { get; init; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
	}
}
