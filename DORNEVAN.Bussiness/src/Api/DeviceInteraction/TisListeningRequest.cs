/*
 * Query whose only instances are the shared Start and Stop, because the constructor is private.
 * Each carries the matching TisListening value in Status.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class TisListeningRequest : IQuery<Result>
{
    public TisListening Status { get; }

    static public TisListeningRequest Start { get; } = new TisListeningRequest(TisListening.Start);
    static public TisListeningRequest Stop { get; } = new TisListeningRequest(TisListening.Stop);

    private TisListeningRequest(TisListening status)
    {
        Status = status;
    }
}
