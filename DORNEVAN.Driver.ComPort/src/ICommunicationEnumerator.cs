/*
 * Reports serial ports as they appear and disappear through awaitable handlers, and PullAll
 * returns the ports on demand.
 */
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Driver.ComPort
{
    public interface ICommunicationEnumerator : IDisposable
    {
        event AsyncTypedSenderEventHandler<ICommunicationEnumerator, SerialPortInfo>? DeviceAppeared;
        event AsyncTypedSenderEventHandler<ICommunicationEnumerator, SerialPortInfo>? DeviceDisappeared;
        IEnumerable<SerialPortInfo> PullAll();
    }
}
