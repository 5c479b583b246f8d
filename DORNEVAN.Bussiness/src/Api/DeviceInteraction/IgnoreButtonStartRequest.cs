/*
 * Four parameterless queries for the ignore-button feature: start, stop, status and clear. Each
 * exposes a shared Instance through ISingleton. Only start answers with a value, an int inside its
 * Result, while the other three answer with a plain Result.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class IgnoreButtonStartRequest : 
    IQuery<Result<int>>, 
    ISingleton<IgnoreButtonStartRequest>
{ 
    public static IgnoreButtonStartRequest Instance { get; } = new();
}

public sealed class IgnoreButtonStopRequest :
    IQuery<Result>,
    ISingleton<IgnoreButtonStopRequest>
{
    public static IgnoreButtonStopRequest Instance { get; } = new();
}

public sealed class IgnoreButtonStatusRequest :
    IQuery<Result>,
    ISingleton<IgnoreButtonStatusRequest>
{
    public static IgnoreButtonStatusRequest Instance { get; } = new();
}

public sealed class IgnoreButtonClearRequest :
    IQuery<Result>,
    ISingleton<IgnoreButtonClearRequest>
{
    public static IgnoreButtonClearRequest Instance { get; } = new();
}
