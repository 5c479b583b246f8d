/*
 * Argument carriers for device commands: one holds only the shared timeout, retry, timing and
 * debug options, and the other adds a required typed Input.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class CommandArguments : IDeviceRequest
	{
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }

		/// <summary>
		/// One shared instance with every option null; DebugData and DebugDescription stay
		/// settable, so writes made through it reach every user of Default.
		/// </summary>
		public static CommandArguments Default { get; } = new();
	}

	public sealed class CommandArguments<T> : IDeviceRequest
	{
		public required T Input { get; init; }
		public TimeSpan? Timeout { get; init; }
		public int? MaxRetryCount { get; init; }
		public DeviceTimings? DeviceTimings { get; init; }
		public object? DebugData { get; set; }
		public string? DebugDescription { get; set; }
		public static CommandArguments<T> CreateDefault(T input)
		{
			return new CommandArguments<T>
			{
				Input = input
			};
		}
	}
}
