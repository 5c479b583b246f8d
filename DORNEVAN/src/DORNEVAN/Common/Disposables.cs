/*
 * Builds DisposablesContainer instances, whose constructor is internal; the span overload adds
 * each item in span order, which is the order Clear later disposes them in.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public class Disposables
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DisposablesContainer CreateContainer()
    {
        return new DisposablesContainer();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DisposablesContainer CreateContainer(Span<IDisposable> disposables)
    {
        var container = new DisposablesContainer();
        for (int i = 0; i < disposables.Length; i++)
            container.Add(disposables[i]);

        return container;
    }
}
