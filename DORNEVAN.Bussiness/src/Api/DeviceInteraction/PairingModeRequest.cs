/*
 * Readonly struct query carrying a pairing mode, answered with a plain Result.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public readonly struct PairingModeRequest : IQuery<Result>
{
    public readonly PairingMode Mode;

    public PairingModeRequest(PairingMode mode)
    {
        Mode = mode;
    }
}
