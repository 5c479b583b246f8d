/*
 * Query carrying which ResetDeviceSettingsFlags to apply and a TimeSpan timeout. Both are readonly
 * and set once in the constructor.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class ResetUserSettingsRequest : IQuery<Result>
{
    public readonly ResetDeviceSettingsFlags Flags;
    public readonly TimeSpan Timeout;

    public ResetUserSettingsRequest(ResetDeviceSettingsFlags flags, TimeSpan timeout)
    {
        Flags = flags;
        Timeout = timeout;
    }
}
