using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// Anonymous Disposable Class.
/// This class is compliant re-design of DisposableAction
/// that also appear in Reactive Extensions.
/// </summary>
public sealed class AnonymousDisposable : IDisposable
{
    /// <summary>
    /// The action runs on every Dispose call; nothing records that it has already run, so a second
    /// Dispose runs it again.
    /// </summary>
    private readonly Action action;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal AnonymousDisposable(Action action)
    {
        // A null action fails here, at construction, rather than later inside Dispose.
        this.action = action ?? throw new ArgumentNullException(nameof(action));
    }

    /// <summary>
    /// Create an Anonymous IDisposable from an 
    /// <see href="System.Action">Action</see>
    /// </summary>
    /// <param name="action">IDisposable.Dispose() action</param>
    /// <returns>new anonymous IDisposable</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static AnonymousDisposable CreateFromAction(Action action)
        => new(action);

    /// <summary>
    /// Invoke the IDispose() Action
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Dispose() => action();
}
