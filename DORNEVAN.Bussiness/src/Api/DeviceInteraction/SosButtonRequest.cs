/*
 * Query carrying one SosButtonMode, fixed at construction and answered with a plain Result.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class SosButtonRequest : IQuery<Result>
{
    public readonly SosButtonMode Mode;

    public SosButtonRequest(SosButtonMode mode)
    {
        Mode = mode;
    }
}
