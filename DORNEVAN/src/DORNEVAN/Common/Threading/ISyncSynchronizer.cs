/*
 * Splits synchronization into an asynchronous wait, a blocking wait with a timeout that returns
 * bool, and a notify-all signal.
 */
using System;

namespace DORNEVAN.Common.Threading;

public interface IAsyncSynchronizationWaiter
{
  ValueTask<bool> WaitAsync(CancellationToken ct);
}

public interface ISyncSynchronizationWaiter
{
  bool Wait(TimeSpan timeout);
}

public interface ISyncSynchronizationNotifier
{
  void NotifyAll();
}
