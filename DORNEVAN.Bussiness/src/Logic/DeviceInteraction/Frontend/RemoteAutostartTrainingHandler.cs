using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Starts the remote autostart training (learning) of the current device with the request's
/// timings.
/// </summary>
internal sealed class RemoteAutostartTrainingHandler : IQueryHandler<RemoteAutostartTrainingRequest, Result>
{
    private readonly IglaConnectionManager connectionManager;

    public RemoteAutostartTrainingHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result> HandleAsync(RemoteAutostartTrainingRequest request, CancellationToken ct = default)
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return sessionResult.Exception!;
        }

        return await sessionResult.Value.AutostartLearningAsync(new CommandArguments { DeviceTimings = request.Timings }, ct);
    }
}
