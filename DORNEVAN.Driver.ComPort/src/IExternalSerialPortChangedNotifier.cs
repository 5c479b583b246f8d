/*
 * A single synchronous event signalling that serial port status changed.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Driver.ComPort
{
    public interface IExternalSerialPortChangedNotifier
    {
        event SyncEventHandler<IExternalSerialPortChangedNotifier> NotifyStatusChanged;
    }
}
