/*
 * Reports whether all bits of flag are set in self, by mask-and-compare.
 */
namespace DORNEVAN.Mediator
{
    public static class AsyncNotificationOptionsExtensions
    {
        public static bool HasFlagFast(this AsyncNotificationOptions self, AsyncNotificationOptions flag)
        {
            return (self & flag) == flag;
        }
    }
}
