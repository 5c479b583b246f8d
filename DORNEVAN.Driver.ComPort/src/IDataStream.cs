/*
 * Consumer of bytes read from a port; the span must be copied to be kept after the call.
 */
namespace DORNEVAN.Driver.ComPort
{
    public interface IDataStream : IDisposable
    {
        void ReceiveData(ReadOnlySpan<byte> bytesRead);
    }
}
