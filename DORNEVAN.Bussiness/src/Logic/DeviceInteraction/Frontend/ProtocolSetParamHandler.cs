using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Writes raw bytes to one parameter of a node of the current device; the response is what the
/// device answers after the write.
/// </summary>
internal sealed class ProtocolSetParamHandler : IQueryHandler<ProtocolSetParamRequest, Result<ProtocolGetSetParamResponse>>
{
    private readonly IglaConnectionManager connectionManager;

    public ProtocolSetParamHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result<ProtocolGetSetParamResponse>> HandleAsync(ProtocolSetParamRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return Result.Error<ProtocolGetSetParamResponse>(sessionResult.Exception!);
        }

        var writeResult = await sessionResult.Value.SetParamAsync(new SettingWriteRequest
        {
            Destination = request.Node,
            Parameter = request.ParamId,
            Data = request.Data,
        }, ct);

        return writeResult
            ? Result.Ok(new ProtocolGetSetParamResponse(writeResult.Value!))
            : Result.Error<ProtocolGetSetParamResponse>(writeResult.Exception!);
    }
}
