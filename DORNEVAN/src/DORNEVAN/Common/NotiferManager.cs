using log4net;

namespace dornevan.common
{
    // Class that manages notifiers
    public class NotiferManager
    {
        /// <summary>
        /// The static constructor creates both notifiers before first use; the setters let callers
        /// swap in other instances before Start.
        /// </summary>
        static NotiferManager()
        {
            EmailNotifier = new EmailNotifier();
            MessageNotifier = new MessageNotifier();
        }

        // Notifier used to send emails
        public static EmailNotifier EmailNotifier { get; set; }
        public static MessageNotifier MessageNotifier { get; set; }

        // Method for starting Notifiers
        public static void Start()
        {
            EmailNotifier.Start();
            MessageNotifier.Start();
        }

        // Method for stopping Notifiers
        public static void Stop()
        {
            EmailNotifier.Stop();
            MessageNotifier.Stop();
        }
    }
}
