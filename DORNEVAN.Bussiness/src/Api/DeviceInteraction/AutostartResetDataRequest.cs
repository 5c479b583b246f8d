/*
 * Mediator query that resets the autostart data chosen by its flags; its Result carries back a
 * flags value of the same type.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class AutostartResetDataRequest :
    IQuery<Result<AutostartDataFlags>>
{
    public readonly AutostartDataFlags Flags;

    public AutostartResetDataRequest(AutostartDataFlags flags)
    {
        Flags = flags;
    }
}
