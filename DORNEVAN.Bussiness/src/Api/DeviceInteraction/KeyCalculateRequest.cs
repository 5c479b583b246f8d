/*
 * Parameterless query asking for a key calculation, answered with a plain Result.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class KeyCalculateRequest : IQuery<Result>
{
    public KeyCalculateRequest() { }
}
