/*
 * Request and response shapes for reading one parameter from a destination. A request names the
 * DEST_CODE and the PARAM_ID and carries the call options, and the response returns ACCESS,
 * PARAM_DATA and the value. The generic pair carries the value as TStruct, and the non-generic
 * pair carries it as raw bytes.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

/// <summary>
/// No member of this request uses TStruct, so the generic and non-generic requests hold the same
/// data.
/// </summary>
public sealed class SettingReadRequest<TStruct> : IDeviceRequest, ISettingReadRequest {
	public required DEST_CODE Destination { get; init; }
	public required PARAM_ID  Parameter   { get; init; }
	public TimeSpan?          Timeout     { get; init; }
	public int?               MaxRetryCount{ get; init; }
	public DeviceTimings      DeviceTimings { get; init; }
	public object?             DebugData    { get; set; }
	public string?             DebugDescription { get; set; }
}

public sealed class SettingReadResponse<TStruct> : IDeviceResponse, ISettingReadResponse<TStruct> {
	public required ACCESS      Access { get; init; }
	public required PARAM_DATA  Type   { get; init; }
	public required TStruct  Data   { get; init; }
}

public sealed class SettingReadRequest : IDeviceRequest, ISettingReadRequest {
	public required DEST_CODE Destination { get; init; }
	public required PARAM_ID  Parameter   { get; init; }
	public TimeSpan?          Timeout     { get; init; }
	public int?               MaxRetryCount{ get; init; }
	public DeviceTimings      DeviceTimings { get; init; }
	public object?             DebugData    { get; set; }
	public string?             DebugDescription { get; set; }
}

/// <summary>
/// Raw-byte response that goes with the non-generic request; Data is required and set at creation.
/// </summary>
public sealed class SettingReadResponse : IDeviceResponse, ISettingReadResponse<byte[]> {
	public required ACCESS      Access { get; init; }
	public required PARAM_DATA  Type   { get; init; }
	public required byte[]      Data   { get; init; }
}
