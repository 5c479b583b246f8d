/*
 * Outcomes of starting a learning mode.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses
{
    public enum LearningModeResult
    {
        Started,
        AlreadyRunning,
        Error,
    }
}
