/*
 * Request and response shapes for writing one parameter. A request carries the DEST_CODE, the
 * PARAM_ID, the value to write and the call options, and the response reports ACCESS, PARAM_DATA
 * and data. The generic pair types the value as TStruct, and the non-generic pair uses byte
 * arrays.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public sealed class SettingWriteRequest<TStruct> : IDeviceRequest, ISettingWriteDeviceRequest<TStruct> {
	public required DEST_CODE Destination { get; init; }
	public required PARAM_ID  Parameter   { get; init; }
	/// <summary>
	/// Required, so an object initializer must set it together with Destination and Parameter, or
	/// the code does not compile.
	/// </summary>
	public required TStruct     Data        { get; init; }
	public TimeSpan?            Timeout     { get; init; }
	public int?                 MaxRetryCount{ get; init; }
	public DeviceTimings        DeviceTimings { get; init; }
	public object?              DebugData    { get; set; }
	public string?              DebugDescription { get; set; }
}

public sealed class SettingWriteResponse<TStruct> : IDeviceResponse, ISettingWriteDeviceResponse<TStruct> {
	public required ACCESS      Access { get; init; }
	public required PARAM_DATA  Type   { get; init; }
	public required TStruct     Data   { get; init; }
}

public sealed class SettingWriteRequest : IDeviceRequest, ISettingWriteDeviceRequest<byte[]> {
	public required DEST_CODE Destination { get; init; }
	public required PARAM_ID  Parameter   { get; init; }
	public required byte[]     Data        { get; init; }
	public TimeSpan?            Timeout     { get; init; }
	public int?                 MaxRetryCount{ get; init; }
	public DeviceTimings        DeviceTimings { get; init; }
	public object?              DebugData    { get; set; }
	public string?              DebugDescription { get; set; }
}

/// <summary>
/// Raw-byte response that goes with the non-generic write request.
/// </summary>
public sealed class SettingWriteResponse : IDeviceResponse, ISettingWriteDeviceResponse<byte[]> {
	public required ACCESS      Access { get; init; }
	public required PARAM_DATA  Type   { get; init; }
	public required byte[]     Data   { get; init; }
}
