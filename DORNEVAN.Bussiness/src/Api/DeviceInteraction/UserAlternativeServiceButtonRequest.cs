/*
 * Pairs a query carrying a UserAlternativeServiceButtonMode with the response type it resolves to
 * through Result<T>. The response holds the operation result and the button status side by side,
 * both readonly and fixed at construction, so a successful Result still has to be read for both
 * values.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class UserAlternativeServiceButtonResponse
{
    public readonly UserAlternativeServiceButtonResult Result;
    public readonly UserAlternativeServiceButtonStatus ButtonStatus;

    public UserAlternativeServiceButtonResponse(UserAlternativeServiceButtonResult result, UserAlternativeServiceButtonStatus buttonStatus)
    {
        Result = result;
        ButtonStatus = buttonStatus;
    }
}

public sealed class UserAlternativeServiceButtonRequest : IQuery<Result<UserAlternativeServiceButtonResponse>>
{
    public readonly UserAlternativeServiceButtonMode Mode;

    public UserAlternativeServiceButtonRequest(UserAlternativeServiceButtonMode mode)
    {
        Mode = mode;
    }
}
