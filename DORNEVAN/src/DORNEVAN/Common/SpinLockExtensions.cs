/*
 * ScopedLock wraps the caller's SpinLock by reference in a disposable Lock ref struct for use in a
 * using scope. Passing it by ref matters, because locking a copy of a mutable SpinLock struct
 * would leave the original unlocked.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public static partial class SpinLockExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Lock ScopedLock(this ref SpinLock spinLock) => new(ref spinLock);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public readonly ref partial struct Lock : IDisposable
    {
        private readonly ref SpinLock spinLock;
        private readonly bool lockTaken;
    }
}
