/*
 * Readonly struct query to reset the STM with a reboot status and device timings, optionally
 * waiting for the device afterwards; null timings throw, while the status and flag are taken as
 * given.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public readonly struct ProtocolStmResetRequest : IQuery<Result>
{
    public RebootStatus Status { get; }
    public DeviceTimings Timings { get; }
    public bool WaitForDevice { get; }

    public ProtocolStmResetRequest(
        RebootStatus status,
        DeviceTimings timings,
        bool waitForDevice)
    {
        Status = status;
        Timings = timings ?? throw new ArgumentNullException(nameof(timings));
        WaitForDevice = waitForDevice;
    }
}
