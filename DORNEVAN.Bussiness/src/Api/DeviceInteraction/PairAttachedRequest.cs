/*
 * Query to pair attached devices in a given mode, answered with an int in a Result. KeyFobs,
 * Smartphones and Siren are shared requests for the Hardware, Software and Siren modes.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class PairAttachedRequest : IQuery<Result<int>>
{
    public PairAttachedMode Mode { get; }

    public PairAttachedRequest(PairAttachedMode mode)
    {
        Mode = mode;
    }

    public static PairAttachedRequest KeyFobs { get; } = new(PairAttachedMode.Hardware);

    public static PairAttachedRequest Smartphones { get; } = new(PairAttachedMode.Software);

    public static PairAttachedRequest Siren { get; } = new(PairAttachedMode.Siren);
}
