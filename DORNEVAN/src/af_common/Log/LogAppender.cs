using System;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace af_common.Log
{
    /// <summary>
    /// Contains information to be passed for Appending event
    /// </summary>
    public class AppenderEventArgs : EventArgs
    {
        /// <summary>
        /// LoggingEvent (log4net-wise)
        /// </summary>
        public LoggingEvent Event { get; set; }

        /// <summary>
        /// Rendered Message
        /// </summary>
        public string RenderedMessage { get; set; }
    }

    /// <summary>
    /// Log4Net Appender
    /// Appends a log event and invokes the LogAppending event handler.
    /// </summary>
    public class LogAppender : AppenderSkeleton
    {
        /// <summary>
        /// Given a log event, invoke the LogAppending event handler (if any).
        /// </summary>
        /// <param name="loggingEvent">The LoggingEvent to append.</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var handler = LogAppending;
            if (null == handler) return;
            var thea = new AppenderEventArgs
            {
                RenderedMessage = RenderLoggingEvent(loggingEvent),
                Event = loggingEvent
            };
            handler(this, thea);
        }

        /// <summary>
        /// Appending event handler, invoked by Append()
        /// </summary>
        public event EventHandler<AppenderEventArgs> LogAppending;

        /// <summary>
        /// Whether Layout is required (have to be set to true)
        /// </summary>
        protected override bool RequiresLayout
        {
            // Returning true makes log4net require a Layout before the appender activates, which
            // RenderLoggingEvent in Append relies on.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Constructor with Layout parameter
        /// </summary>
        /// <param name="layout">Layout object</param>
        public LogAppender(ILayout layout)
        {
            Layout = layout;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public LogAppender()
        {
        }
    }
}
