using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Carries only whether the reset succeeded; the value is fixed at construction. The app (DORNEVAN.Presentation.Wpf)
/// reads it as a dispatcher response (session, protocol status, result).
/// </summary>
public class ProtocolStmResetResponse : IglaGrandCentralDispatcherResponse
{
    public bool Result { get; }

    public ProtocolStmResetResponse(bool result)
        : base(RxOperationStatus.Success, result ? ProtocolStatusCode.Success : ProtocolStatusCode.ErrorInvalidData)
    {
        Result = result;
    }

    public ProtocolStmResetResponse(RxOperationStatus operationStatus, ProtocolStatusCode statusCode)
        : base(operationStatus, statusCode)
    {
    }
}
