namespace DORNEVAN.Transport.Can.CanProg.Internal;

/// <summary>
/// Represents the CanSpeed speed itself
/// </summary>
internal readonly record struct SpeedReceviedArgs(DirectStatus Status, CanSpeed CanSpeed);
