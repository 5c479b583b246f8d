/*
 * A result that carries either a value or an exception, with a flag saying which. The constructors
 * fill one side, and implicit conversions from T and from Exception let a method return either one
 * directly; the conversion to bool tests for success. ChangeInAnotherResult maps a success value
 * through a converter and passes a failure through, while ChangeInNoResult and the implicit
 * operator drop the value into a non-generic OptimizedResult. As a ref struct whose T may itself
 * be a ref struct, it can carry span-like values, but it cannot be boxed, stored on the heap or
 * held across an await.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

[StructLayout(LayoutKind.Auto)]
public readonly ref struct OptimizedResult<T> where T : allows ref struct
{
    private readonly T? value;
    private readonly Exception? exception;
    private readonly bool isSuccess;

    public T? Value
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => value;
    }

    public Exception? Exception
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => exception;
    }

    /// <summary>
    /// The attributes let nullable analysis trust Value after a true check. A default instance has
    /// the flag false and no exception, so it reads as failed with a null Exception, and ToString
    /// then prints "&lt;unknown&gt;".
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value))]
    [MemberNotNullWhen(false, nameof(Exception))]
    public bool IsSuccess
    {
        [MemberNotNullWhen(true, nameof(Value))]
        [MemberNotNullWhen(false, nameof(Exception))]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => isSuccess;
    }

    [MemberNotNullWhen(true, nameof(Exception))]
    [MemberNotNullWhen(false, nameof(Value))]
    public bool IsFailed
    {
        [MemberNotNullWhen(true, nameof(Exception))]
        [MemberNotNullWhen(false, nameof(Value))]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => !IsSuccess;
    }

    /// <summary>
    /// A null value of a nullable T still counts as a success.
    /// </summary>
    public OptimizedResult(T value)
    {
        this.isSuccess = true;
        this.exception = null;
        this.value = value;
    }

    /// <summary>
    /// Rejecting null ensures that a failure built here always has an exception to report.
    /// </summary>
    public OptimizedResult(Exception exception)
    {
        this.exception = exception ?? throw new ArgumentNullException(nameof(exception));
        this.isSuccess = false;
        this.value = default;
    }

    /// <summary>
    /// This is false on success, because a null Exception never matches a type test.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ErrorIs<TException>() where TException : Exception
    {
        return Exception is TException;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator OptimizedResult(OptimizedResult<T> value)
    {
        return value.IsSuccess ? new OptimizedResult() : new OptimizedResult(value.Exception);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator OptimizedResult<T>(T value)
    {
        return new OptimizedResult<T>(value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator OptimizedResult<T>(Exception exception)
    {
        return new OptimizedResult<T>(exception);
    }

    /// <summary>
    /// The converter runs only on success; a failure keeps its exception unchanged under the new
    /// type.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OptimizedResult<TEnd> ChangeInAnotherResult<TEnd>(Func<T, TEnd> converter)
    {
        return IsSuccess ? new OptimizedResult<TEnd>(converter(Value!)) : new OptimizedResult<TEnd>(Exception!);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public OptimizedResult ChangeInNoResult()
    {
        return IsSuccess ? new OptimizedResult() : new OptimizedResult(Exception!);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator bool(OptimizedResult<T> result)
    {
        return result.IsSuccess;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override string ToString()
    {
        // Only the exception message is shown; the value is never printed.
        return IsFailed ? "Error: " + (Exception?.Message ?? "<unknown>") : "Success";
    }
}
