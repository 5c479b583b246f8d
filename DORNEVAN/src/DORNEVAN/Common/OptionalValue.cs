using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// A value that may be absent. default(OptionalValue&lt;T&gt;) is None.
/// </summary>
public readonly struct OptionalValue<T>
{
    /// <summary>
    /// Presence is decided by hasValue, not by a null check, so Some(null) still has a value.
    /// </summary>
    private readonly T? value;
    private readonly bool hasValue;

    public OptionalValue(T value)
    {
        this.value = value;
        hasValue = true;
    }

    /// <summary>
    /// After a true check, the compiler treats Value as non-null.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value))]
    public bool HasValue { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => hasValue; }

    /// <summary>
    /// Throws when there is no value; check HasValue first.
    /// </summary>
    public T Value => hasValue ? value! : throw new InvalidOperationException("Optional value has no value");

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T ValueOr(T alternative) => hasValue ? value! : alternative;

    /// <summary>
    /// Exactly one of the two callbacks runs, and its result is returned.
    /// </summary>
    public TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none) => hasValue ? some(value!) : none();

    /// <summary>
    /// Lets an OptionalValue be used directly as an if condition.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator bool(OptionalValue<T> self) => self.hasValue;

    public override string ToString() => hasValue ? $"Some({value})" : "None";
}

public static class OptionalValue
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static OptionalValue<T> Some<T>(T value) => new(value);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static OptionalValue<T> None<T>() => default;
}
