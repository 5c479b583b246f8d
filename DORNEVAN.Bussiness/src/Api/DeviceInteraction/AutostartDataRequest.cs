/*
 * Mediator query asking for autostart data selected by a set of flags, answered with an
 * AutostartDataResponse inside a Result.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class AutostartDataRequest :
    IQuery<Result<AutostartDataResponse>>
{
    public readonly AutostartDataFlags Flags;

    public AutostartDataRequest(AutostartDataFlags flags)
    {
        Flags = flags;
    }
}
