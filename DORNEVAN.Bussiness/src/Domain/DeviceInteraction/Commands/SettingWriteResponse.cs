/*
 * Results of a setting write, mirroring the read results: access level, data type and the returned
 * value as a TStruct or raw bytes.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class SettingWriteResponse<TStruct> : ISettingWriteDeviceResponse<TStruct>
	{
		public required ACCESS Access { get; init; }
		public required PARAM_DATA Type { get; init; }
		public required TStruct Data { get; init; }
	}

	public sealed class SettingWriteResponse : ISettingWriteDeviceResponse<byte[]>
	{
		public required ACCESS Access { get; init; }
		public required PARAM_DATA Type { get; init; }
		public required byte[] Data { get; init; }
	}
}
