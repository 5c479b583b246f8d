namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Carries only whether the reset succeeded; the value is fixed at construction.
/// </summary>
public class ProtocolStmResetResponse
{
    public bool Result { get; }

    public ProtocolStmResetResponse(bool result)
    {
        Result = result;
    }
}
