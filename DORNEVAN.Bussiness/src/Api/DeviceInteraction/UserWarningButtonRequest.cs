/*
 * Pairs a query carrying a UserWarningButtonMode with the response it resolves to through
 * Result<T>. The response keeps the operation result and the button status together, both readonly
 * and set once in the constructor.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class UserWarningButtonResponse
{
    public readonly UserWarningButtonResult Result;
    public readonly UserWarningButtonStatus ButtonStatus;

    public UserWarningButtonResponse(UserWarningButtonResult result, UserWarningButtonStatus buttonStatus)
    {
        Result = result;
        ButtonStatus = buttonStatus;
    }
}

public sealed class UserWarningButtonRequest : IQuery<Result<UserWarningButtonResponse>>
{
    public readonly UserWarningButtonMode Mode;

    public UserWarningButtonRequest(UserWarningButtonMode mode)
    {
        Mode = mode;
    }
}
