/*
 * Outcomes of handling a device found by the dispatcher.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    enum IglaGrandCentralDispatcherDiscoverStatus
    {
        Accepted,
        Discarded,
        Zombied,
        AlreadyExists,
    };
}
