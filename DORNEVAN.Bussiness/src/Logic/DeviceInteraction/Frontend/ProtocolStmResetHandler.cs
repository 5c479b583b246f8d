using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Resets the STM of the current device with the requested reboot status; with WaitForDevice the
/// link is reconnected afterwards, so the device can be asked again.
/// </summary>
internal sealed class ProtocolStmResetHandler : IQueryHandler<ProtocolStmResetRequest, Result>
{
    private readonly IglaConnectionManager connectionManager;

    public ProtocolStmResetHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result> HandleAsync(ProtocolStmResetRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return sessionResult.Exception!;
        }

        var session = sessionResult.Value;
        var resetResult = await session.StmResetAsync(new CommandArguments<RebootData>
        {
            Input = new RebootData(request.Status),
            DeviceTimings = request.Timings,
        }, ct);

        if (!resetResult || !request.WaitForDevice)
        {
            return resetResult;
        }

        return await session.ReconnectAsync(true, ct);
    }
}
