/*
 * Contract for a request that reads one parameter from a destination.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public interface ISettingReadRequest
{
    DEST_CODE Destination { get; init; }
    PARAM_ID Parameter { get; init; }
}
