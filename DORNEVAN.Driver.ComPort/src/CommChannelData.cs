/*
 * Pairs a byte buffer with a task that completes true on the first SetDone or false on the first
 * SetFailed; later calls change nothing, and awaiting code resumes asynchronously rather than
 * inside the setter.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DORNEVAN.Driver.ComPort
{
    internal class CommChannelData
    {
        private readonly TaskCompletionSource<bool> completionSource;

        public byte[] Data
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
        }
        public Task<bool> Task
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => completionSource.Task;
        }
    
        public CommChannelData(byte[] data)
        {
            completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Data = data;
        }
    
        public void SetDone() => completionSource.TrySetResult(true);
        public void SetFailed() => completionSource.TrySetResult(false);
    }
}
