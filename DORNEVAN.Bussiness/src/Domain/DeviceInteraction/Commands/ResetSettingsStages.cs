/*
 * Two stages of a settings reset: running, then done.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public enum ResetSettingsStages
{
    Run,
    Done,
}
