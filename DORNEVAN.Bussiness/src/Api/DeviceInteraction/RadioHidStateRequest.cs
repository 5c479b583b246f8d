/*
 * Query with no payload asking for a RadioHidState; the private constructor leaves the shared
 * Default as its only instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class RadioHidStateRequest: IQuery<Result<RadioHidState>>
{
    static public RadioHidStateRequest Default { get; } = new RadioHidStateRequest();

    private RadioHidStateRequest() 
    { }
}
