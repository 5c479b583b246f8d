/*
 * Two-valued switch telling a listener to start or to stop.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum TisListening
{
    Start,
    Stop
}
