using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Reads the HID mode of the radio (NRF) of the current device: BLE is the classic phone pairing,
/// NRF24 the second one; any other value is unknown.
/// </summary>
internal sealed class RadioHidStateHandler : IQueryHandler<RadioHidStateRequest, Result<RadioHidState>>
{
    private readonly IglaConnectionManager connectionManager;

    public RadioHidStateHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result<RadioHidState>> HandleAsync(RadioHidStateRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return Result.Error<RadioHidState>(sessionResult.Exception!);
        }

        var readResult = await sessionResult.Value.GetParamAsync(new SettingReadRequest<byte>
        {
            Destination = DEST_CODE.DEST_NRF,
            Parameter = PARAM_ID.PARAM_ID_HID_MODE,
        }, ct);
        if (!readResult)
        {
            return Result.Error<RadioHidState>(readResult.Exception!);
        }

        return (HID_MODE_TYPE)readResult.Value!.Data switch
        {
            HID_MODE_TYPE.HID_MODE_BLE => RadioHidState.Classic,
            HID_MODE_TYPE.HID_MODE_NRF24 => RadioHidState.Second,
            _ => RadioHidState.Unknown,
        };
    }
}
