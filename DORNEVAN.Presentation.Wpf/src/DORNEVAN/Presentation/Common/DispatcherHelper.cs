using System;
using System.Windows;
using System.Windows.Threading;

namespace DORNEVAN.Presentation.Common
{
    /// <summary>
    /// Helper functions for running code on the main thread.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Queues execution on the main thread.
        /// </summary>
        /// <param name="action">The action to run on the main thread.</param>
        public static void RunOnMainThread(Action action)
        {
            // Uses the application object's dispatcher, so this needs Application.Current to
            // exist.
            DispatcherHelper.RunOnUIThread(Application.Current, action);
        }

        /// <summary>
        /// Queues execution on a the dispatcher thread.
        /// </summary>
        /// <param name="d">A <see cref="DispatcherObject"/>.</param>
        /// <param name="action">The action to run on the main thread.</param>
        public static void RunOnUIThread(this DispatcherObject d, Action action)
        {
            var dispatcher = d.Dispatcher;
            // When the caller is already on the dispatcher thread, the action runs inline and
            // synchronously. Otherwise it is only queued, so callers must not rely on it having
            // run when this returns.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _ = dispatcher.BeginInvoke(action);
            }
        }
    }
}
