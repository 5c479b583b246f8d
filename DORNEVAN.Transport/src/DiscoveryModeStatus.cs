/*
 * Tracks whether a device manager's discovery scan is unset, started or stopped.
 */
namespace DORNEVAN.Transport;

public enum DiscoveryModeStatus
{
    None = 0,
    Start = 1,
    Stop = 2
}
