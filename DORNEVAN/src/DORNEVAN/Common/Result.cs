/*
 * Builds and inspects Result and Result<T> values. Success factories wrap a flag or a value. Most
 * failure factories create a new exception of a particular framework type and pass it through
 * Error or Error<T>, the only places in this file that call the constructors for failures.
 * Predicates classify a failure by the runtime type of its exception through ErrorIs. Try
 * overloads run a delegate and turn a thrown exception into a failed result; the Task and
 * ValueTask forms hand the delegate's task to a ToResult extension.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Common;

/// <summary>
/// Represents the result of an operation that does not return a value.
/// </summary>
public readonly partial struct Result
{
    /// <summary>
    /// A success result carries no exception, so Exception stays null and both IsOk and IsSuccess
    /// report true.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Ok()
    {
        return new Result(true);
    }

    /// <summary>
    /// Value-carrying counterpart; ClassCast and Try&lt;T&gt; build their successful results
    /// through it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Ok<T>(T value)
    {
        return new Result<T>(value);
    }

    /// <summary>
    /// Performs a safe and type-checked cast from <typeparamref name="TIn"/> to <typeparamref name="TOut"/>.
    /// Returns <see cref="Result{TOut}.Ok"/> if the cast is valid, 
    /// or <see cref="Result{TOut}.NullReference"/> if the input is null or the cast is invalid.
    /// This method is provided for convenience to quickly wrap failed casts in a success/fail <see cref="Result{T}"/>.
    /// </summary>
    /// <typeparam name="TOut">The target reference type to cast to.</typeparam>
    /// <typeparam name="TIn">The source reference type to cast from.</typeparam>
    /// <param name="value">The value to cast.</param>
    public static Result<TOut> ClassCast<TOut, TIn>(TIn? value) where TOut : class where TIn : class
    {
        // A null input and a failed cast end in the same NullReference failure, so the result
        // alone cannot tell the caller which case happened.
        if (value is null)
        {
            return NullReference<TOut>();
        }

        // The as operator yields null instead of throwing when the runtime type is not TOut:
        // ClassCast<string, object>(42) gets null here and returns a failure, while
        // ClassCast<string, object>("a") reaches Ok.
        var casted = value as TOut;
        if (casted is null)
        {
            return NullReference<TOut>();
        }
        // Ok infers TOut from casted, giving a Result<TOut> that holds the same reference as
        // value.
        return Ok(casted);
    }

    /// <summary>
    /// Every non-generic failure factory in this file goes through here. The Result constructor
    /// throws ArgumentNullException on a null exception, so Error(null) throws instead of returning
    /// a failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Error(Exception exception)
    {
        return new Result(exception);
    }

    /// <summary>
    /// Generic counterpart that hands the exception to the Result&lt;T&gt; constructor; every
    /// factory in this file that returns Result&lt;T&gt; goes through it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Error<T>(Exception exception)
    {
        return new Result<T>(exception);
    }

    /// <summary>
    /// Creates a failed <see cref="Result"/> instance wrapping an <see cref="Exception"/> with the specified message.
    /// This is a convenience method that constructs a <see cref="System.Exception"/> with the provided message
    /// and returns a <see cref="Result"/> containing that exception as an error.
    /// </summary>
    /// <param name="message">The error message to wrap in an exception.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Fail(string message)
    {
        // The failure holds a plain Exception, so none of the type predicates below, such as
        // IsInvalidOperation, match a result made here; only the message tells such failures
        // apart.
        return Error(new Exception(message));
    }

    /// <summary>
    /// Creates a failed <see cref="Result"/> instance wrapping an <see cref="Exception"/> with the specified message.
    /// This is a convenience method that constructs a <see cref="System.Exception"/> with the provided message
    /// and returns a <see cref="Result"/> containing that exception as an error.
    /// </summary>
    /// <param name="message">The error message to wrap in an exception.</param> 
    /// <param name="ex">Base exception.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Fail(string message, Exception ex)
    {
        // The given exception becomes InnerException of a new plain Exception, and ErrorIs tests
        // only the outer one: Fail("x", new TimeoutException()) yields a result whose
        // ErrorIs<TimeoutException>() is false.
        return Error(new Exception(message, ex));
    }

    /// <summary>
    /// Creates a failed <see cref="Result"/> instance wrapping an <see cref="Exception"/> with the specified message.
    /// This is a convenience method that constructs a <see cref="System.Exception"/> with the provided message
    /// and returns a <see cref="Result"/> containing that exception as an error.
    /// </summary>
    /// <param name="message">The error message to wrap in an exception.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Fail<T>(string message)
    {
        // Same shape as Fail(string) but typed for Result<T>, for callers that must return a
        // value-carrying result.
        return Error<T>(new Exception(message));
    }

    /// <summary>
    /// Creates a failed <see cref="Result"/> instance wrapping an <see cref="Exception"/> with the specified message.
    /// This is a convenience method that constructs a <see cref="System.Exception"/> with the provided message
    /// and returns a <see cref="Result"/> containing that exception as an error.
    /// </summary>
    /// <param name="message">The error message to wrap in an exception.</param> 
    /// <param name="ex">Base exception.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Fail<T>(string message, Exception ex)
    {
        // Wraps ex as the inner exception, so type tests see the outer plain Exception, not ex.
        return Error<T>(new Exception(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result AggregateError(params Exception[] exceptions)
    {
        // Each given exception becomes one of the aggregate's InnerExceptions. An empty array
        // still yields a failure whose aggregate has no inner exceptions, and a null array makes
        // the AggregateException constructor throw.
        return Error(new AggregateException(exceptions));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result AggregateError(string message, params Exception[] exceptions)
    {
        // Keeps a caller-supplied message on the aggregate alongside the inner exceptions.
        return Error(new AggregateException(message, exceptions));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> AggregateError<T>()
    {
        // No inner exceptions are attached, so the failure carries only an AggregateException with
        // its default message.
        return Error<T>(new AggregateException());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> AggregateError<T>(string message)
    {
        return Error<T>(new AggregateException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> AggregateError<T>(string message, params Exception[] exceptions)
    {
        return Error<T>(new AggregateException(message, exceptions));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result NullReference()
    {
        // These helpers also build what ClassCast returns on a null or mismatched input, so
        // IsNullReference detects all of these cases alike.
        return Error(new NullReferenceException());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result NullReference(string message)
    {
        return Error(new NullReferenceException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result NullReference(string message, Exception ex)
    {
        return Error(new NullReferenceException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> NullReference<T>()
    {
        // The parameterless generic form is the exact failure ClassCast produces.
        return Error<T>(new NullReferenceException());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> NullReference<T>(string message)
    {
        return Error<T>(new NullReferenceException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> NullReference<T>(string message, Exception ex)
    {
        return Error<T>(new NullReferenceException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled()
    {
        // Results from these helpers satisfy IsCancelled, as do results from Try when the delegate
        // throws an OperationCanceledException.
        return Error(new OperationCanceledException());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled(CancellationToken ct)
    {
        // The token is stored on the exception's CancellationToken property, so a caller can
        // compare it with its own token to see which source cancelled.
        return Error(new OperationCanceledException(ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled(CancellationToken ct, Exception ex)
    {
        // Of the OperationCanceledException constructors, only the three-argument one takes both
        // an inner exception and a token, and it needs a message as its first argument.
        return Error(new OperationCanceledException(string.Empty, ex, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled(string message)
    {
        return Error(new OperationCanceledException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled(string message, CancellationToken ct)
    {
        return Error(new OperationCanceledException(message, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Cancelled(string message, CancellationToken ct, Exception ex)
    {
        return Error(new OperationCanceledException(message, ex, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>()
    {
        // The generic Cancelled overloads match the non-generic ones one for one but go through
        // Error<T>.
        return Error<T>(new OperationCanceledException());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>(CancellationToken ct)
    {
        return Error<T>(new OperationCanceledException(ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>(CancellationToken ct, Exception ex)
    {
        return Error<T>(new OperationCanceledException(string.Empty, ex, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>(string message)
    {
        return Error<T>(new OperationCanceledException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>(string message, CancellationToken ct)
    {
        return Error<T>(new OperationCanceledException(message, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Cancelled<T>(string message, CancellationToken ct, Exception ex)
    {
        return Error<T>(new OperationCanceledException(message, ex, ct));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result NotSupported(string message)
    {
        // From here on, each failure kind has message-only and message-plus-inner-exception forms,
        // but no parameterless one.
        return Error(new NotSupportedException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Timedout(string message, Exception ex)
    {
        // No predicate below tests for TimeoutException, so callers check these results with
        // ErrorIs<TimeoutException>() directly.
        return Error(new TimeoutException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Timedout<T>(string message)
    {
        return Error<T>(new TimeoutException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> Timedout<T>(string message, Exception ex)
    {
        return Error<T>(new TimeoutException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result Timedout(string message)
    {
        return Error(new TimeoutException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result NotSupported(string message, Exception ex)
    {
        return Error(new NotSupportedException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> NotSupported<T>(string message)
    {
        return Error<T>(new NotSupportedException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> NotSupported<T>(string message, Exception ex)
    {
        return Error<T>(new NotSupportedException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result InvalidOperation(string message)
    {
        // ObjectDisposedException derives from InvalidOperationException, so results from the
        // ObjectDisposed helpers also satisfy IsInvalidOperation(in Result).
        return Error(new InvalidOperationException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result InvalidOperation(string message, Exception ex)
    {
        return Error(new InvalidOperationException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> InvalidOperation<T>(string message)
    {
        return Error<T>(new InvalidOperationException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> InvalidOperation<T>(string message, Exception ex)
    {
        return Error<T>(new InvalidOperationException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result IndexOutOfRange(string message)
    {
        // IndexOutOfRangeException and ArgumentOutOfRangeException are unrelated types, so a type
        // test for one never matches the other.
        return Error(new IndexOutOfRangeException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result IndexOutOfRange(string message, Exception ex)
    {
        return Error(new IndexOutOfRangeException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> IndexOutOfRange<T>(string message)
    {
        return Error<T>(new IndexOutOfRangeException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> IndexOutOfRange<T>(string message, Exception ex)
    {
        return Error<T>(new IndexOutOfRangeException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentOutOfRange(string message)
    {
        // The single-string ArgumentOutOfRangeException constructor takes a parameter name, so the
        // text given here is stored as ParamName rather than used as the message.
        return Error(new ArgumentOutOfRangeException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentOutOfRange(string message, Exception ex)
    {
        // With an inner exception the constructor treats the string as the message, unlike the
        // one-argument form above.
        return Error(new ArgumentOutOfRangeException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentOutOfRange<T>(string message)
    {
        return Error<T>(new ArgumentOutOfRangeException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentOutOfRange<T>(string message, Exception ex)
    {
        return Error<T>(new ArgumentOutOfRangeException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentError(string message)
    {
        // ArgumentNullException and ArgumentOutOfRangeException both derive from
        // ArgumentException, so a type test on ArgumentException also matches results from their
        // helpers.
        return Error(new ArgumentException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentError(string message, Exception ex)
    {
        return Error(new ArgumentException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentError<T>(string message)
    {
        return Error<T>(new ArgumentException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentError<T>(string message, Exception ex)
    {
        return Error<T>(new ArgumentException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentNull(string paramName)
    {
        // The single-string constructor takes a parameter name; the framework builds the message
        // text from it.
        return Error(new ArgumentNullException(paramName));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ArgumentNull(string message, Exception ex)
    {
        // With an inner exception the string becomes the message, not a parameter name.
        return Error(new ArgumentNullException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentNull<T>(string message)
    {
        // The text goes to the single-string constructor, so it is stored as ParamName whatever
        // the parameter here is called.
        return Error<T>(new ArgumentNullException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentNull<T>(string message, string param)
    {
        // The framework constructor takes the parameter name first and the message second, so the
        // arguments are swapped.
        return Error<T>(new ArgumentNullException(param, message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ArgumentNull<T>(string message, Exception ex)
    {
        return Error<T>(new ArgumentNullException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ObjectDisposed(string message)
    {
        // The single-string constructor takes an object name, which the framework places into its
        // own disposed-object message.
        return Error(new ObjectDisposedException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result ObjectDisposed(string message, Exception ex)
    {
        // With an inner exception the string is used as the message instead of an object name.
        return Error(new ObjectDisposedException(message, ex));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ObjectDisposed<T>(string message)
    {
        return Error<T>(new ObjectDisposedException(message));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result<T> ObjectDisposed<T>(string message, Exception ex)
    {
        return Error<T>(new ObjectDisposedException(message, ex));
    }

    /// <summary>
    /// The in modifier passes the readonly struct by reference, so the call makes no copy and the
    /// property reads need no defensive copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsOk(in Result self)
    {
        // Tests the exception rather than IsSuccess: new Result(false) and default(Result) carry
        // no exception, so they count as ok here while IsSuccess reports false.
        return self.Exception is null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsNullReference(in Result self)
    {
        // ErrorIs uses a type test, so subclasses also match, and a result with no exception gives
        // false.
        return self.ErrorIs<NullReferenceException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsNullReference<T>(in Result<T> self)
    {
        // The generic predicates leave the type test to the ErrorIs method of Result<T>.
        return self.ErrorIs<NullReferenceException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsCancelled(in Result self)
    {
        // TaskCanceledException derives from OperationCanceledException, so a failure wrapping it
        // also counts as cancelled.
        return self.ErrorIs<OperationCanceledException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsCancelled<T>(in Result<T> self)
    {
        return self.ErrorIs<OperationCanceledException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsNotSupported(in Result self)
    {
        return self.ErrorIs<NotSupportedException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsNotSupported<T>(in Result<T> self)
    {
        return self.ErrorIs<NotSupportedException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsInvalidOperation(in Result self)
    {
        // Failures from the ObjectDisposed helpers also match here, through the type hierarchy.
        return self.ErrorIs<InvalidOperationException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsInvalidOperation<T>(in Result<T> self)
    {
        return self.ErrorIs<InvalidOperationException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsIndexOutOfRange(in Result self)
    {
        return self.ErrorIs<IndexOutOfRangeException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsIndexOutOfRange<T>(in Result<T> self)
    {
        return self.ErrorIs<IndexOutOfRangeException>();
    }

    /// <summary>
    /// The argument-related predicates exist only in generic form; for a non-generic Result, call
    /// ErrorIs directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsArgumentOutOfRange<T>(in Result<T> self)
    {
        return self.ErrorIs<ArgumentOutOfRangeException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsArgumentNull<T>(in Result<T> self)
    {
        return self.ErrorIs<ArgumentNullException>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static bool IsArgumentError<T>(in Result<T> self)
    {
        return self.ErrorIs<ArgumentException>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static Result Try(Action action)
    {
        // Ok is returned only if action returns normally; any exception it throws, cancellation
        // included, is caught below and becomes the failure.
        try
        {
            action();
            return Ok();
        }
        catch (Exception ex)
        {
            // The caught exception object is stored with its stack trace, so callers can inspect
            // it or rethrow it.
            return Error(ex);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static Result<T> Try<T>(Func<T> func)
    {
        try
        {
            // Both func and the Ok wrapping run inside the try, so a throw from either one becomes
            // the failed result.
            return Ok(func());
        }
        catch (Exception ex)
        {
            return Error<T>(ex);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static Task<Result> Try(Func<Task> func, bool continueOnCapturedContext = true)
    {
        // func runs here outside any try block, so an exception it throws before returning a task
        // leaves this method directly. The returned task goes to the ToResult extension, which
        // receives continueOnCapturedContext unchanged.
        return func().ToResult(continueOnCapturedContext);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static Task<Result<T>> Try<T>(Func<Task<T>> func, bool continueOnCapturedContext = true)
    {
        // Same pattern for a Task<T>, with the context flag passed through.
        return func().ToResult(continueOnCapturedContext);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static ValueTask<Result> Try(Func<ValueTask> func, bool continueOnCapturedContext = true)
    {
        // ValueTask form of the same pattern; the ValueTask goes straight to ToResult.
        return func().ToResult(continueOnCapturedContext);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    [DebuggerDisableUserUnhandledExceptions]
    public static ValueTask<Result<T>> Try<T>(Func<ValueTask<T>> func, bool continueOnCapturedContext = true)
    {
        // Generic ValueTask form; func is again invoked before ToResult sees its task.
        return func().ToResult(continueOnCapturedContext);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public static Result FailIf(bool result, string messageIfFailed)
    {
        // A true flag means success, so callers pass the condition that must hold: FailIf(count >
        // 0, "empty") with count 0 returns a failure whose exception message is "empty".
        if (result)
        {
            return Ok();
        }
        return Fail(messageIfFailed);
    }
}
