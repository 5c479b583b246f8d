/*
 * Builds AsyncRelayCommand instances from plain delegates by adapting each one to the (parameter,
 * CancellationToken) => ValueTask<TResult> shape the command constructor takes, with Unit standing
 * in for a missing parameter or result. Synchronous actions and functions run inline and are
 * wrapped in a completed ValueTask, while task-returning delegates are wrapped around their task.
 * Every adapter first checks the token and, if cancellation was already requested, returns a
 * cancelled ValueTask without calling the delegate. Overloads without a canExecute argument
 * forward null for it.
 */
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Reactive.Ui;

public static class CommandFactory
{
    public static AsyncRelayCommand<Unit, Unit> FromAction(IObservable<bool>? canExecute, Action execute)
    {
        // The null check runs when the command is built, so a missing delegate fails here rather
        // than on the first execution.
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        return new AsyncRelayCommand<Unit, Unit>(canExecute,
            (_, ct) =>
            {
                // A token that is already cancelled skips the action entirely, and awaiting the
                // returned ValueTask then throws an OperationCanceledException instead of yielding
                // Unit.
                if (ct.IsCancellationRequested)
                {
                    return ValueTask.FromCanceled<Unit>(ct);
                }

                // The action runs synchronously on the invoking thread. Because the lambda is not
                // async, any exception it throws escapes from the lambda itself rather than being
                // stored in the ValueTask.
                execute();
                return ValueTask.FromResult(Unit.Default);
            });
    }

    public static AsyncRelayCommand<Unit, Unit> FromAction(Action execute)
    {
        return FromAction(null, execute);
    }


    public static AsyncRelayCommand<Unit, TResult> FromFunc<TResult>(IObservable<bool>? canExecute,
        Func<TResult> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        // This follows the same pattern as the action overload, written as a conditional. The
        // function is called only when the token is not cancelled, and its return value becomes an
        // already completed ValueTask.
        return new AsyncRelayCommand<Unit, TResult>(canExecute,
            (_, ct) =>
                ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : ValueTask.FromResult(execute()));
    }

    public static AsyncRelayCommand<Unit, TResult> FromFunc<TResult>(Func<TResult> execute)
    {
        return FromFunc<TResult>(null, execute);
    }

    public static AsyncRelayCommand<TParam, Unit> FromAction<TParam>(IObservable<bool>? canExecute,
        Action<TParam> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        return new AsyncRelayCommand<TParam, Unit>(canExecute,
            (param, ct) =>
            {
                if (ct.IsCancellationRequested)
                {
                    return ValueTask.FromCanceled<Unit>(ct);
                }

                execute(param);
                return ValueTask.FromResult(Unit.Default);
            });
    }


    public static AsyncRelayCommand<TParam, TResult> FromFunc<TParam, TResult>(IObservable<bool>? canExecute,
        Func<TParam, TResult> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        return new AsyncRelayCommand<TParam, TResult>(canExecute,
            (param, ct) =>
                ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : ValueTask.FromResult(execute(param)));
    }


    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(IObservable<bool>? canExecute,
        Func<Task<TResult>> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        // The delegate takes no token, so this check is the adapter's only cancellation point.
        // Once the task has started, it runs to its end whatever happens to the token.
        return new AsyncRelayCommand<Unit, TResult>(canExecute,
            (_, ct) =>
                ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute()));
    }


    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(IObservable<bool>? canExecute,
        Func<CancellationToken, Task<TResult>> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        // Here the same token is also handed to the delegate, so the task itself can observe
        // cancellation after it has started.
        return new AsyncRelayCommand<Unit, TResult>(canExecute,
            (_, ct) =>
                ct.IsCancellationRequested
                    ? ValueTask.FromCanceled<TResult>(ct)
                    : new ValueTask<TResult>(execute(ct)));
    }

    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(Func<CancellationToken, Task<TResult>> execute)
    {
        return FromTask<TResult>(null, execute);
    }

    public static AsyncRelayCommand<Unit, Unit> FromTask(IObservable<bool>? canExecute,
        Func<CancellationToken, Task> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        // Passing ct to ContinueWith means that if the token is cancelled before the continuation
        // runs, the resulting task ends cancelled rather than completed.
        return new AsyncRelayCommand<Unit, Unit>(canExecute,
            (_, ct) =>
                ct.IsCancellationRequested
                    ? ValueTask.FromCanceled<Unit>(ct)
                    : new ValueTask<Unit>(execute(ct).ContinueWith(t =>
                    {
                        // GetResult rethrows the task's own exception rather than an
                        // AggregateException, so a faulted or cancelled task surfaces through the
                        // Unit-typed result. Without this line, a failed task would be reported as
                        // Unit.Default.
                        t.GetAwaiter().GetResult();
                        return Unit.Default;
                    }, ct)));
    }

    public static AsyncRelayCommand<Unit, Unit> FromTask(Func<CancellationToken, Task> execute)
    {
        return FromTask(null, execute);
    }

    public static AsyncRelayCommand<TParam, TResult> FromTask<TParam, TResult>(IObservable<bool>? canExecute,
        Func<TParam, CancellationToken, Task<TResult>> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        return new AsyncRelayCommand<TParam, TResult>(canExecute,
            (param, ct) =>
                ct.IsCancellationRequested
                    ? ValueTask.FromCanceled<TResult>(ct)
                    : new ValueTask<TResult>(execute(param, ct)));
    }

    public static AsyncRelayCommand<TParam, TResult> FromTask<TParam, TResult>(
        Func<TParam, CancellationToken, Task<TResult>> execute)
    {
        return FromTask<TParam, TResult>(null, execute);
    }

    public static AsyncRelayCommand<TParam, Unit> FromTask<TParam>(IObservable<bool>? canExecute,
        Func<TParam, CancellationToken, Task> execute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        return new AsyncRelayCommand<TParam, Unit>(canExecute,
            (param, ct) =>
                ct.IsCancellationRequested
                    ? ValueTask.FromCanceled<Unit>(ct)
                    : new ValueTask<Unit>(execute(param, ct).ContinueWith(t =>
                    {
                        // This uses the same unwrapping as the parameterless Task overload, with
                        // the parameter and token passed on to the delegate.
                        t.GetAwaiter().GetResult();
                        return Unit.Default;
                    }, ct)));
    }

    public static AsyncRelayCommand<TParam, Unit> FromTask<TParam>(Func<TParam, CancellationToken, Task> execute)
    {
        return FromTask<TParam>(null, execute);
    }
}
