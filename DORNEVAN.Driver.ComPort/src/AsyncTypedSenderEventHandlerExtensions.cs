using DORNEVAN.Common.Threading;

namespace DORNEVAN.Driver.ComPort
{
    internal static class AsyncTypedSenderEventHandlerExtensions
    {
        /// <summary>
        /// Calls every handler of the event, one after another, and completes when all have
        /// completed.
        /// </summary>
        public static async ValueTask InvokeAsync<TSender, TEventArgs>(this AsyncTypedSenderEventHandler<TSender, TEventArgs> handlers,
            TSender sender, TEventArgs args)
        {
            foreach (var handler in handlers.GetInvocationList().Cast<AsyncTypedSenderEventHandler<TSender, TEventArgs>>())
                await handler(sender, args);
        }
    }
}
