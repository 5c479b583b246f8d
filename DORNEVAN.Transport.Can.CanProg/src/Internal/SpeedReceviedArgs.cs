/*
 * Pairs a direct status with a CAN speed as one immutable value.
 */
using DORNEVAN.Driver.ComPort;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal readonly record struct SpeedReceviedArgs(
    DirectStatus Status, CanSpeed CanSpeed
);
