/*
 * Represents an operation outcome with no payload: success when no exception is held, failure
 * otherwise. Callers can return an Exception directly through the implicit conversion, then test
 * the result as a bool or deconstruct it as var (ok, ex) = result. As a ref struct it cannot be
 * boxed or stored in a class field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public readonly ref struct OptimizedResult
{
  readonly Exception? error;

  public Exception? Exception
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get { return this.error; }
  }

  [MemberNotNullWhen(false, nameof(Exception))]
  public bool IsSuccess
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [MemberNotNullWhen(false, nameof(Exception))]
    get { return this.Exception is null; }
  }

  public bool IsFailed
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get { return this.IsSuccess is false; }
  }

  /// <summary>
  /// Leaves the error null, as default(OptimizedResult) also does, so both mean success.
  /// </summary>
  public OptimizedResult()
  {
    this.error = null;
  }

  public OptimizedResult(Exception exception)
  {
    if(exception is null)
      throw new ArgumentNullException(nameof(exception));

    this.error = exception;
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool ErrorIs<TException>() where TException : Exception
  {
    if(this.Exception is TException)
      return true;

    return false;
  }

  /// <summary>
  /// Passing a null Exception here reaches the constructor and throws ArgumentNullException rather
  /// than making a success.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static implicit operator OptimizedResult(Exception exception)
  {
    return new OptimizedResult(exception);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static implicit operator bool(OptimizedResult result)
  {
    return result.IsSuccess;
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override string ToString()
  {
    if(this.IsFailed is false)
      return "Success";

    return $"Error: {this.Exception?.Message ?? "<unknown>"}";
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public void Deconstruct(out bool success, out Exception? exception)
  {
    bool tmpSuccess = this.IsSuccess;
    Exception? tmpException = this.Exception;

    success = tmpSuccess;
    exception = tmpException;
  }
}
