/*
 * Integer result codes and lowercase status strings for clone-key requests, held as constants so
 * every comparison uses one spelling.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

static class CloneKeyResultCode
{
    public const int Success = 0;
    public const int KeyNotFound = 1;
    // ReSharper disable once InconsistentNaming
    public const int AlgoNotSupported = 201;
}

static class CloneKeyRequestStatus
{
    public const string Queued = "queued";
    public const string InProgress = "in_progress";
    public const string Done = "done";
    public const string Error = "error";
}
