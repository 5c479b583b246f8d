/*
 * Asynchronous contract for one serial connection: opening and writing report a Result, and
 * closing and disposal are awaited. Connection state is exposed three ways: as an event, as an
 * observable and as a current value. Incoming bytes are published on ReceivedBytes, and failures
 * on Errors.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Driver.ComPort
{
    public interface IAsyncCommunication : IAsyncDisposable
    {
        event SyncEventHandler<IAsyncCommunication, ConnectionState> ConnectionStatusChanged;
        IObservable<ConnectionState> Status { get; }
        IObservable<byte[]> ReceivedBytes { get; }
        IObservable<Exception> Errors { get; }
        SerialPortInfo Port { get; }
        bool IsOpened { get; }
        bool IsDisposed { get; }
        ConnectionState CurrentConnectionState { get; }
        ValueTask<Result> OpenAsync(CancellationToken cancellationToken);
        ValueTask CloseAsync();
        ValueTask<Result> WriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken);
        /// <summary>
        /// Hands every block of received bytes to the stream until it is unregistered.
        /// </summary>
        void RegisterDataStream(IDataStream dataStream);
        void UnregisterDataStream(IDataStream dataStream);
    }
}
