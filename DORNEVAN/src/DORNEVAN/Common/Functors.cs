namespace DORNEVAN.Common;

/// <summary>
/// Combiners for two values, e.g. a.CombineLatest(b, Functors.BinaryAndOperator).
/// </summary>
public static class Functors
{
    public static bool BinaryAndOperator(bool left, bool right) => left && right;

    public static bool BinaryOrOperator(bool left, bool right) => left || right;

    /// <summary>
    /// Left and not right.
    /// </summary>
    public static bool BinaryAndInverseOperator(bool left, bool right) => left && !right;

    /// <summary>
    /// Neither left nor right.
    /// </summary>
    public static bool BinaryNotOrOperator(bool left, bool right) => !(left || right);

    public static bool EqualityOptimized<T>(T left, T right) => EqualityComparer<T>.Default.Equals(left, right);
}
