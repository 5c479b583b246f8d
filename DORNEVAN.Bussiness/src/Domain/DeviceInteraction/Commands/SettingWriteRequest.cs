/*
 * Requests to write one parameter at a destination, carrying the new value and the shared timeout,
 * retry, timing and debug options.
 */
using Author.GlobalConf;
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	/// <summary>
	/// Raw form: Data holds the bytes to write.
	/// </summary>
	public sealed class SettingWriteRequest : ISettingWriteDeviceRequest<byte[]>
	{
		public required DEST_CODE Destination { get; init; }
		public required PARAM_ID Parameter { get; init; }
		/// <summary>
		/// Required, so an object initializer without Data does not compile.
		/// </summary>
		public required byte[] Data { get; init; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
	}

	/// <summary>
	/// Typed form: Data holds a TStruct value rather than bytes.
	/// </summary>
	public sealed class SettingWriteRequest<TStruct> : ISettingWriteDeviceRequest<TStruct>
	{
		public required DEST_CODE Destination { get; init; }
		public required PARAM_ID Parameter { get; init; }
		public required TStruct Data { get; init; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
	}
}
