/*
 * Discovery stages: not started, the service, two characteristic lookups, then done.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal enum DiscoveryStageType
{
    NotStarted = 0,
    DiscoveringService,
    DiscoveringCharacteristicsNordic,
    DiscoveringCharacteristicsDeviceInfo,
    Done
}
