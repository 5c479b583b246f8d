using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Reads one parameter of a node of the current device as raw bytes with its type and access.
/// </summary>
internal sealed class ProtocolGetParamHandler : IQueryHandler<ProtocolGetParamRequest, Result<ProtocolGetSetParamResponse>>
{
    private readonly IglaConnectionManager connectionManager;

    public ProtocolGetParamHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result<ProtocolGetSetParamResponse>> HandleAsync(ProtocolGetParamRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return Result.Error<ProtocolGetSetParamResponse>(sessionResult.Exception!);
        }

        var readResult = await sessionResult.Value.GetParamAsync(new SettingReadRequest
        {
            Destination = request.Node,
            Parameter = request.ParamId,
        }, ct);

        return readResult
            ? Result.Ok(new ProtocolGetSetParamResponse(readResult.Value!))
            : Result.Error<ProtocolGetSetParamResponse>(readResult.Exception!);
    }
}
