namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

/// <summary>
/// A speed report counts as a successful probe when the adapter runs in Normal mode.
/// </summary>
internal static class SpeedProbingStatus
{
    public const DirectStatus Success = DirectStatus.Normal;
}
