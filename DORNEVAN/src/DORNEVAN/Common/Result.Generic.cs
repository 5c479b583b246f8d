using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// Represents the result of an operation that returns a value of <typeparamref name="T"/>.
/// </summary>
public readonly struct Result<T>
{
    private readonly T? _value;
    private readonly Exception? _exception;
    /// <summary>
    /// default(Result&lt;T&gt;) counts as failed, with a null Exception. Only the exception
    /// constructor sets one.
    /// </summary>
    private readonly bool _isSuccess;

    /// <summary>
    /// Holds default(T) on failure.
    /// </summary>
    public T? Value { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => _value; }

    public Exception? Exception { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => _exception; }

    [MemberNotNullWhen(true, nameof(Value))]
    [MemberNotNullWhen(false, nameof(Exception))]
    public bool IsSuccess
    {
        [MemberNotNullWhen(true, nameof(Value))]
        [MemberNotNullWhen(false, nameof(Exception))]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => _isSuccess;
    }

    [MemberNotNullWhen(true, nameof(Exception))]
    [MemberNotNullWhen(false, nameof(Value))]
    public bool IsFailed
    {
        [MemberNotNullWhen(true, nameof(Exception))]
        [MemberNotNullWhen(false, nameof(Value))]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => !_isSuccess;
    }

    /// <summary>
    /// Null is accepted as a successful value.
    /// </summary>
    public Result(T value)
    {
        _isSuccess = true;
        _exception = null;
        _value = value;
    }

    public Result(Exception exception)
    {
        // A failure must carry an exception, so null is rejected here.
        _exception = exception ?? throw new ArgumentNullException(nameof(exception));
        _isSuccess = false;
        _value = default;
    }

    /// <summary>
    /// False on success, because a null Exception matches no type.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ErrorIs<TException>() where TException : Exception => Exception is TException;

    /// <summary>
    /// A failed result carrying the exception, as Result.From.
    /// </summary>
    public static Result<T> From(Exception exception) => new(exception);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator Result<T>(T value) => new(value);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator Result<T>(Exception exception) => new(exception);

    /// <summary>
    /// Lets a result be tested directly in an if; true means success.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator bool(Result<T> result) => result.IsSuccess;

    /// <summary>
    /// Only success or the exception is kept. The value is dropped.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator Result(Result<T> result) => result.IsSuccess ? new Result(true) : new Result(result.Exception);

    /// <summary>
    /// Lets a non-async method returning Task&lt;Result&lt;T&gt;&gt; return a Result&lt;T&gt;
    /// directly, as a completed task.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator Task<Result<T>>(Result<T> result) => result.AsTask();

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static implicit operator ValueTask<Result<T>>(Result<T> result) => result.AsValueTask();

    /// <summary>
    /// Only the message is shown on failure; on success the value is not printed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString() => IsFailed ? $"Error: {Exception?.Message ?? "<unknown>"}" : "Success";

    /// <summary>
    /// Supports var (ok, value, error) = result.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Deconstruct(out bool success, out T? value, out Exception? exception)
    {
        success = IsSuccess;
        value = Value;
        exception = Exception;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Task<Result<T>> AsTask() => Task.FromResult(this);

    /// <summary>
    /// ValueTask.FromResult wraps the result without allocating a Task.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result<T>> AsValueTask() => ValueTask.FromResult(this);
}
