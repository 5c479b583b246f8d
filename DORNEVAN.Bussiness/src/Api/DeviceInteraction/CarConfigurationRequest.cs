/*
 * Parameterless query for the car configuration, answered with a hash and a name; Default is a
 * shared instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class CarConfigurationRequest : IQuery<Result<CarConfigurationResponse>>
{
    public static CarConfigurationRequest Default { get; } = new();
}

public sealed record CarConfigurationResponse(
    uint Hash,
    string Name);
