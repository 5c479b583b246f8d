/*
 * Results of a setting read: the access level and data type reported for the parameter, plus its
 * value either as raw bytes or as a typed TStruct.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class SettingReadResponse<TStruct> : ISettingReadResponse<TStruct>
	{
		public required ACCESS Access { get; init; }
		public required PARAM_DATA Type { get; init; }
		public required TStruct Data { get; init; }
	}

	public sealed class SettingReadResponse : ISettingReadResponse<byte[]>
	{
		public required ACCESS Access { get; init; }
		public required PARAM_DATA Type { get; init; }
		public required byte[] Data { get; init; }
	}
}
