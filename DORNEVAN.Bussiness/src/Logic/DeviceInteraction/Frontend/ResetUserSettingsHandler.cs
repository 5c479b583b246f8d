using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Resets the settings of the current device: the STM's and the NRF's as the flags select,
/// IncludeHardware resetting all of them. Each reset may take up to the request's timeout; the
/// first failure is returned.
/// </summary>
internal sealed class ResetUserSettingsHandler : IQueryHandler<ResetUserSettingsRequest, Result>
{
    private readonly IglaConnectionManager connectionManager;

    public ResetUserSettingsHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result> HandleAsync(ResetUserSettingsRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return sessionResult.Exception!;
        }

        var session = sessionResult.Value;
        var arguments = new CommandArguments<ResetSettingsData>
        {
            Input = new ResetSettingsData(request.Flags.HasFlag(ResetDeviceSettingsFlags.IncludeHardware)),
            Timeout = request.Timeout,
        };

        if (request.Flags.HasFlag(ResetDeviceSettingsFlags.StmRestore))
        {
            var stmResult = await session.ResetSTMSettingsAsync(arguments, ct);
            if (!stmResult)
            {
                return stmResult;
            }
        }

        if (request.Flags.HasFlag(ResetDeviceSettingsFlags.NRFRestore))
        {
            return await session.ResetNRFSettingsAsync(arguments, ct);
        }

        return Result.Ok();
    }
}
