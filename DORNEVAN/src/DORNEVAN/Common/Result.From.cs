using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public readonly partial struct Result
{
    /// <summary>
    /// A failed result carrying the exception; the same as Error.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result From(Exception exception) => Error(exception);
}
