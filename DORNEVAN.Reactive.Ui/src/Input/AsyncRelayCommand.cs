using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui.Input
{
    /// <summary>
    /// Runs execute with the parameter and a token that Cancel and Dispose cancel. Each result goes
    /// to the observers, a failure to ObserveExceptions, and a cancellation nowhere. While canExecute
    /// has given no value yet, the command cannot execute; without canExecute it always can.
    /// PropertyChanged and CanExecuteChanged are raised on TaskEx.MainThreadContext when one is set
    /// and the change comes from another thread (WPF reads a command source on the UI thread only).
    /// </summary>
    public sealed class AsyncRelayCommand<TIn, TOut> : IAsyncRelayCommand<TIn, TOut>
    {
        private readonly Func<TIn, CancellationToken, ValueTask<TOut>> execute;
        private readonly Subject<TOut> results = new();
        private readonly Subject<Exception> exceptions = new();
        private readonly IDisposable canExecuteSubscription;
        private CancellationTokenSource? cancellation;
        private bool isExecutingCommand;
        private bool canExecuteCommand;

        public AsyncRelayCommand(IObservable<bool>? canExecute, Func<TIn, CancellationToken, ValueTask<TOut>> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            canExecuteCommand = canExecute is null;
            canExecuteSubscription = canExecute?.Subscribe(v => CanExecuteCommand = v) ?? Disposable.Empty;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public event EventHandler? CanExecuteChanged;

        public bool IsExecutingCommand
        {
            get => isExecutingCommand;
            private set => SetAndNotify(ref isExecutingCommand, value, nameof(IsExecutingCommand));
        }

        public bool CanExecuteCommand
        {
            get => canExecuteCommand;
            private set => SetAndNotify(ref canExecuteCommand, value, nameof(CanExecuteCommand));
        }

        public bool IsCancellationRequested => cancellation?.IsCancellationRequested ?? false;

        public IObservable<Exception> ObserveExceptions => exceptions;

        /// <summary>
        /// Does nothing while the command cannot execute or is running, unless forceExecution is
        /// set.
        /// </summary>
        public async Task ExecuteAsync(TIn parameter = default, bool forceExecution = false)
        {
            if (!forceExecution && !CanExecute(null))
            {
                return;
            }

            using var cts = new CancellationTokenSource();
            cancellation = cts;
            IsExecutingCommand = true;
            try
            {
                results.OnNext(await execute(parameter, cts.Token));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                exceptions.OnNext(e);
            }
            finally
            {
                cancellation = null;
                IsExecutingCommand = false;
            }
        }

        public void Cancel()
        {
            cancellation?.Cancel();
            OnMainThread(() => PropertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(nameof(IsCancellationRequested))));
        }

        public bool CanExecute(object? parameter) => CanExecuteCommand && !IsExecutingCommand;

        public void Execute(object? parameter) => _ = ExecuteAsync(parameter is TIn value ? value : default!);

        public IDisposable Subscribe(IObserver<TOut> observer) => results.Subscribe(observer);

        public void Dispose()
        {
            canExecuteSubscription.Dispose();
            cancellation?.Cancel();
            results.OnCompleted();
            exceptions.OnCompleted();
        }

        private void SetAndNotify(ref bool field, bool value, string propertyName)
        {
            if (field == value)
            {
                return;
            }

            field = value;
            OnMainThread(() =>
            {
                PropertyChanged?.Invoke(this, PropertyChangedEventArgsCache.Instance.Get(propertyName));
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private static void OnMainThread(Action raise)
        {
            if (TaskEx.IsMainThreadContextSet && !TaskEx.IsCurrentThreadMain)
            {
                TaskEx.MainThreadContext.Post(raise);
            }
            else
            {
                raise();
            }
        }
    }
}
