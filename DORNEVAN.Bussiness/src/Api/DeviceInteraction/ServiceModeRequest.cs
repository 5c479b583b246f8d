/*
 * Query carrying a single ServiceModeType, fixed at construction and answered with a plain Result.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class ServiceModeRequest : IQuery<Result>
{
    public readonly ServiceModeType Mode;

    public ServiceModeRequest(ServiceModeType mode)
    {
        Mode = mode;
    }
}
