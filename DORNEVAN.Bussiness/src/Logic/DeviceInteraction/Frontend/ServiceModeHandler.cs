using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using SERVICE_MODE = Author.GlobalConf.SERVICE_MODE_TYPE;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class ServiceModeHandler(IglaConnectionManager connectionManager)
    : IQueryHandler<ServiceModeRequest, Result>
{
    private readonly IglaConnectionManager connectionManager = connectionManager
        ?? throw new ArgumentNullException(nameof(connectionManager));

    public async ValueTask<Result> HandleAsync(ServiceModeRequest request,
        CancellationToken cancellationToken)
    {
        // Returns a cancelled result before any device access.
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        // Without a session for the current device, its failure is returned unchanged.
        var sessionResult = connectionManager.SessionFromCurrentDevice();
        if (!sessionResult)
        {
            return sessionResult.Exception!;
        }

        var settingRequest = new SettingWriteRequest<SERVICE_MODE>
        {
            Destination = DEST_CODE.PATIENT_SIDE,
            Parameter = PARAM_ID.SERVICE_MODE_ID,
            Data = ConvertToAuthorRequest(request.Mode)
        };

        var resultSetMode = await sessionResult.Value.SetParamAsync(settingRequest, cancellationToken);
        if (!resultSetMode)
        {
            return resultSetMode.Exception!;
        }

        // Success only if the device reports back the requested mode; a different mode or IGNORE
        // (mapped to Unknown) fails.
        return ConvertToDomain(resultSetMode.Value.Data) == request.Mode
            ? Result.Ok()
            : new InvalidOperationException($"Unable to switch to required mode [{request.Mode}]");
    }

    /// <summary>
    /// Unknown has no device value and throws, so such a request throws out of HandleAsync instead
    /// of returning a failed result.
    /// </summary>
    internal static SERVICE_MODE ConvertToAuthorRequest(ServiceModeType mode)
        => mode switch
        {
            ServiceModeType.DisableServiceMode => SERVICE_MODE.DIS,
            ServiceModeType.EnableServiceMode => SERVICE_MODE.EN,
            ServiceModeType.TransportMode => SERVICE_MODE.TRANSPORT,
            _ => throw new InvalidOperationException()
        };

    /// <summary>
    /// A reply value outside these four throws rather than returning a failure.
    /// </summary>
    internal static ServiceModeType ConvertToDomain(SERVICE_MODE mode)
        => mode switch
        {
            SERVICE_MODE.DIS => ServiceModeType.DisableServiceMode,
            SERVICE_MODE.EN => ServiceModeType.EnableServiceMode,
            SERVICE_MODE.TRANSPORT => ServiceModeType.TransportMode,
            SERVICE_MODE.IGNORE => ServiceModeType.Unknown,
            _ => throw new InvalidOperationException()
        };
}
