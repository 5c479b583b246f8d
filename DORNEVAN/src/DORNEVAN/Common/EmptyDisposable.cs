using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// Empty Disposable.
///
/// Do not make a child of this class.
/// </summary>
public sealed class EmptyDisposable : IDisposable
{
    /// <summary>
    /// One shared instance is enough because Dispose does nothing, so it may be disposed any number
    /// of times.
    /// </summary>
    private static readonly EmptyDisposable io = new();

    /// <summary>
    /// Default Disposable
    /// </summary>
    public static EmptyDisposable Default
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => io;
    }

    /// <inheritdoc/>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Dispose()
    {
    }
}
