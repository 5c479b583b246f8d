namespace DORNEVAN.Common;

public static partial class SpinLockExtensions
{
    public readonly ref partial struct Lock
    {
        public Lock(ref SpinLock spinLock)
        {
            // Holds a reference to the caller's SpinLock. Locking a copy would not exclude anyone.
            this.spinLock = ref spinLock;
            bool taken = false;
            spinLock.Enter(ref taken);
            lockTaken = taken;
        }

        public void Dispose()
        {
            // Exit runs only when Enter reported the lock as taken.
            if (lockTaken)
                spinLock.Exit();
        }
    }
}
