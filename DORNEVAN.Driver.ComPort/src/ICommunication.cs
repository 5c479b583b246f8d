/*
 * Blocking counterpart of the asynchronous connection: Open reports one of three OpenPortResult
 * outcomes instead of a Result, the port is a plain name, and writes take a span.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Driver.ComPort
{
    public interface ICommunication : IDisposable
    {
        IObservable<byte[]> ReceivedBytes { get; }
        IObservable<Exception> Errors { get; }
        string Port { get; }
        bool IsOpened { get; }
        bool IsDisposed { get; }

        OpenPortResult Open();

        void Close();
        Result Write(ReadOnlySpan<byte> bytes);
    }

    public enum OpenPortResult
    {
        Success,
        AlreadyOpened,
        NotAccessible,
    }
}
