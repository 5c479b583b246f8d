using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DORNEVAN.Common
{
    /// <summary>
    /// Represents the result of an operation that does not return a value.
    /// </summary>
    public readonly partial struct Result
    {
        private readonly Exception? _exception;
        private readonly bool _isSuccess;

        /// <summary>
        /// Gets the exception if the operation failed; otherwise, <see langword="null"/>.
        /// </summary>
        public Exception? Exception { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => _exception; }

        /// <summary>
        /// Gets an indicator whether the operation was successful.
        /// </summary>
        [MemberNotNullWhen(false, nameof(Exception))]
        public bool IsSuccess { [MethodImpl(MethodImplOptions.AggressiveInlining)][MemberNotNullWhen(false, nameof(Exception))] get => _isSuccess; }

        /// <summary>
        /// Gets an indicator whether the operation failed.
        /// </summary>
        public bool IsFailed { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => !IsSuccess; }

        /// <summary>
        /// Passing false builds a failed result with no exception, the same state as
        /// default(Result). ToString then prints "Error: &lt;unknown&gt;".
        /// </summary>
        public Result(bool success)
        {
            _isSuccess = success;
            _exception = null;
        }

        public Result(Exception exception)
        {
            // A null exception throws here, so Error(null) and the implicit conversion from a null
            // Exception throw instead of producing a failure.
            _exception = exception ?? throw new ArgumentNullException(nameof(exception));
            _isSuccess = false;
        }

        /// <summary>
        /// Because this uses is, derived exception types match too.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ErrorIs<TException>() where TException : Exception => Exception is TException;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator Result(Exception exception) => new(exception);

        /// <summary>
        /// This lets a Result be tested directly, as in if (result).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator bool(Result result) => result.IsSuccess;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator Task<Result>(Result result) => result.AsTask();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator ValueTask<Result>(Result result) => result.AsValueTask();
        

        /// <summary>
        /// Returns a string representation of the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => IsFailed ? $"Error: { Exception?.Message ?? "<unknown>"}" : "Success";

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Deconstruct(out bool success, out Exception? exception)
        {
            success = IsSuccess;
            exception = Exception;
        }

        /// <summary>
        /// Task.FromResult allocates a new Task on each call, while AsValueTask does not.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Task<Result> AsTask() => Task.FromResult(this);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ValueTask<Result> AsValueTask() => ValueTask.FromResult(this);
    }
}
