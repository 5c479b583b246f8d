/*
 * Awaits the next DeviceAppeared event from an enumerator and returns that port, or null when the
 * token is or becomes cancelled. The handler is removed in finally and the token registration is
 * disposed on exit, so neither outlives the wait.
 */
using DORNEVAN.Common.Async;

namespace DORNEVAN.Driver.ComPort
{
    public static class CommunicationEnumeratorExtensions
    {
        public static async Task<SerialPortInfo?> FirstOrDefaultAsync(this ICommunicationEnumerator self, CancellationToken cancellationToken)
        {
            if(cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Continuations run asynchronously so the awaiting code does not resume inside the
            // event raise or the cancellation callback; TrySetResult makes whichever of device or
            // cancellation comes second a no-op.
            var taskCompletionSource = new TaskCompletionSource<SerialPortInfo?>(TaskCreationOptions.RunContinuationsAsynchronously);

            try
            {
                self.DeviceAppeared += OnAppearance;

                using var tokenRegistration = cancellationToken.Register(OnCancelled);

                return await taskCompletionSource.Task;
            }
            finally
            {
                self.DeviceAppeared -= OnAppearance;
            }

            ValueTask OnAppearance(ICommunicationEnumerator enumerator, SerialPortInfo communicationInfo)
            {
                taskCompletionSource.TrySetResult(communicationInfo);
                return ValueTask.CompletedTask;
            }

            void OnCancelled()
            {
                taskCompletionSource.TrySetResult(null);
            }
        }
    }
}
