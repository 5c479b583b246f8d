using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    /// <summary>
    /// Explicit values 0..3; keep them if statuses are stored or cast.
    /// </summary>
    public enum IgnoreModeStatus : byte
    {
        Error = 0,
        NotSupported = 1,
        Cancelled = 2,
        Success = 3,
        // Names the app (DORNEVAN.Presentation.Wpf) uses: learning started (Blocked) or not, stopped on the device (Idle), a failed status read (Timeout)
        Blocked = Success,
        NotBlocked = Error,
        Idle = Cancelled,
        Timeout = Error,
    };

    /// <summary>
    /// A flags enum. HasTimeout is 1, so any new flag needs its own power of two.
    /// </summary>
    [Flags]
    public enum IgnoreModeSupplement
    {
        HasTimeout = 1,
    }

    public class IgnoreButtonResponse
    {
        public readonly IgnoreModeStatus Status;
        public readonly IgnoreModeSupplement Supplement;
        public readonly int Timeout;

        public IgnoreButtonResponse(IgnoreModeStatus status, IgnoreModeSupplement supplement, int timeout)
        {
            Status = status;
            Supplement = supplement;
            Timeout = timeout;
        }
    }
}
