using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Switches the radio of the current device into pairing: key fobs (Hardware) in the tag bonding
/// mode, phones (Software) in the smartphone mode. The device's answer to the mode change is the
/// confirmation that it is in pairing mode.
/// </summary>
internal sealed class KeyFobsPairingModeHandler : IQueryHandler<KeyFobsPairingModeRequest, KeyFobsPairingModeResponse>
{
    private readonly IglaConnectionManager connectionManager;

    public KeyFobsPairingModeHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<KeyFobsPairingModeResponse> HandleAsync(KeyFobsPairingModeRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return new KeyFobsPairingModeResponse(false);
        }

        var arguments = new CommandArguments<CMD_NRF_ID_MODE>
        {
            Input = request.Mode == KeyFobsPairing.Hardware
                ? CMD_NRF_ID_MODE.CMD_NRF_ID_MODE_ADD_TAG_BONDING
                : CMD_NRF_ID_MODE.CMD_NRF_ID_MODE_ADD_SMARTPHONE,
            DeviceTimings = DeviceTimings.Default,
        };

        var result = await sessionResult.Value.ModeChangedAsync(arguments, ct);
        return new KeyFobsPairingModeResponse(result.IsSuccess);
    }
}
