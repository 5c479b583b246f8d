/*
 * Contracts for reading and writing a setting: requests name a destination and a parameter, and
 * responses return access, data type and typed data; only the write response is an
 * IDeviceResponse.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public interface ISettingReadResponse<TData>
{
    ACCESS Access { get; init; }
    PARAM_DATA Type { get; init; }
    TData Data { get; init; }
}

public interface ISettingWriteDeviceRequest<TData>
{
    DEST_CODE Destination { get; init; }
    PARAM_ID Parameter { get; init; }
    TData Data { get; init; }
}

public interface ISettingWriteDeviceResponse<TData> : IDeviceResponse
{
    ACCESS Access { get; init; }
    PARAM_DATA Type { get; init; }
    TData Data { get; init; }
}
