/*
 * Adapts synchronous delegates and Task-returning delegates into AsyncRelayCommand instances,
 * whose execute function takes a parameter and a CancellationToken and returns a ValueTask. Every
 * adapter checks the token first. If the token is already cancelled, it returns a cancelled
 * ValueTask without calling the delegate; otherwise it calls the delegate and wraps its value or
 * task. Parameterless variants use Unit as the parameter type, and void-returning variants produce
 * Unit.Default as the result. Overloads without canExecute forward null for it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Reactive.Ui;

public static class CommandFactory
{
    public static AsyncRelayCommand<Unit, Unit> FromAction(IObservable<bool>? canExecute, Action execute)
    {
        // The check runs here rather than inside the lambda, so a null delegate fails when the
        // command is created instead of on its first execution.
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        return new AsyncRelayCommand<Unit, Unit>(canExecute, (_, ct) =>
        {
            // Cancellation is checked only before execute runs; once started, the synchronous
            // action cannot observe the token and runs to completion.
            if (ct.IsCancellationRequested) return ValueTask.FromCanceled<Unit>(ct);
            // Runs on the thread that invokes the command delegate. Because the lambda is not
            // async, an exception from execute is thrown straight out of the lambda rather than
            // captured in the returned ValueTask.
            execute();
            return new ValueTask<Unit>(Unit.Default);
        });
    }
    
    public static AsyncRelayCommand<Unit, Unit> FromAction(Action execute) => FromAction(null, execute);
    
    public static AsyncRelayCommand<Unit, TResult> FromFunc<TResult>(IObservable<bool>? canExecute, Func<TResult> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // The func runs synchronously and its value is wrapped in an already-completed ValueTask;
        // for example, a func returning 42 yields a ValueTask holding 42 when the token is not
        // cancelled.
        return new AsyncRelayCommand<Unit, TResult>(canExecute, (_, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute()));
    }
    
    public static AsyncRelayCommand<Unit, TResult> FromFunc<TResult>(Func<TResult> execute) => FromFunc(null, execute);
    
    
    public static AsyncRelayCommand<TParam, Unit> FromAction<TParam>(IObservable<bool>? canExecute, Action<TParam> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // param is handed to execute unchanged; only the Unit-parameter overloads discard the
        // first lambda argument.
        return new AsyncRelayCommand<TParam, Unit>(canExecute, (param, ct) =>
        {
            if (ct.IsCancellationRequested) return ValueTask.FromCanceled<Unit>(ct);

            execute(param);
            return new ValueTask<Unit>(Unit.Default);
        });
    }
    
    public static AsyncRelayCommand<TParam, TResult> FromFunc<TParam, TResult>(IObservable<bool>? canExecute, Func<TParam, TResult> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        return new AsyncRelayCommand<TParam, TResult>(canExecute, (param, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute(param)));
    }
    
    
    
    #region Task<TResult>
    
    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(IObservable<bool>? canExecute, Func<Task<TResult>> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // This delegate takes no token, so only the pre-start check honours cancellation. The
        // returned Task is wrapped as is, and its fault or cancellation surfaces when the
        // ValueTask is awaited.
        return new AsyncRelayCommand<Unit, TResult>(canExecute, (_, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute()));
    }  
    
    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(IObservable<bool>? canExecute, Func<CancellationToken, Task<TResult>> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // The token given to the command is passed into execute, so the task itself can stop when
        // the command is cancelled.
        return new AsyncRelayCommand<Unit, TResult>(canExecute, (_, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute(ct)));
    }
    
    public static AsyncRelayCommand<Unit, TResult> FromTask<TResult>(Func<CancellationToken, Task<TResult>> execute) 
        => FromTask(null, execute);
    
    #endregion
    
    #region Task
    
    
    public static AsyncRelayCommand<Unit, Unit> FromTask(IObservable<bool>? canExecute, Func<CancellationToken, Task> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // The continuation maps a completed antecedent to Unit and rethrows its exception otherwise,
        // and it is itself cancelled when the token is cancelled, which then yields a cancelled command.
        return new AsyncRelayCommand<Unit, Unit>(canExecute, (_, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<Unit>(ct) : new ValueTask<Unit>(execute(ct).ContinueWith(е => { е.GetAwaiter().GetResult(); return Unit.Default; }, ct)));
    }
    
    public static AsyncRelayCommand<Unit, Unit> FromTask(Func<CancellationToken, Task> execute) 
        => FromTask(null, execute);
    #endregion

    #region Param
    #region Task<Result>
    
    
    public static AsyncRelayCommand<TParam, TResult> FromTask<TParam, TResult>(
        IObservable<bool>? canExecute, Func<TParam, CancellationToken, Task<TResult>> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // Same as the token-aware Task<TResult> overload, with param passed through ahead of the
        // token.
        return new AsyncRelayCommand<TParam, TResult>(canExecute, (param, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<TResult>(ct) : new ValueTask<TResult>(execute(param, ct)) );
    }
    public static AsyncRelayCommand<TParam, TResult> FromTask<TParam, TResult>( 
        Func<TParam, CancellationToken, Task<TResult>> execute) 
        => FromTask(null, execute);
    #endregion
    
    #region Task<Unit>
    
    public static AsyncRelayCommand<TParam, Unit> FromTask<TParam>(
        IObservable<bool>? canExecute, Func<TParam, CancellationToken, Task> execute)
    {
        if (execute is null) throw new ArgumentNullException(nameof(execute));
        // Uses the same Unit-mapping continuation as the parameterless Task overload, with param
        // passed through to execute.
        return new AsyncRelayCommand<TParam, Unit>(canExecute, (param, ct) => ct.IsCancellationRequested ? ValueTask.FromCanceled<Unit>(ct) : new ValueTask<Unit>(execute(param, ct).ContinueWith(е => { е.GetAwaiter().GetResult(); return Unit.Default; }, ct)) );
    }
    
    public static AsyncRelayCommand<TParam, Unit> FromTask<TParam>(Func<TParam, CancellationToken, Task> execute) 
        => FromTask(null, execute);
    #endregion
    #endregion
}
