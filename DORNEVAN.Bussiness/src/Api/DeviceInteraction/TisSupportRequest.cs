/*
 * Empty value query with one shared Default instance; the explicit static constructor holds no
 * code.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public readonly struct TisSupportRequest : IQuery<Result>
{
    public static TisSupportRequest Default { get; } = new TisSupportRequest();

    static TisSupportRequest() { }
}
