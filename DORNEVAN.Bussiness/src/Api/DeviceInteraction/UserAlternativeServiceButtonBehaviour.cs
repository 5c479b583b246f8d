/*
 * Byte-sized result and status codes for alternative service button operations, with explicit
 * values.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum UserAlternativeServiceButtonResult : byte
{
    Success = 0,
    ActivationFailure = 1,
    NotSupported = 2
}

public enum UserAlternativeServiceButtonStatus : byte
{
    NotAvailable = 0,
    Set = 1,
    Unset = 2,
}
