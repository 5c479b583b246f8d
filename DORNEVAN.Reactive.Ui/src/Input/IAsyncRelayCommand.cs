/*
 * Contract for a command that takes a TIn and streams TOut results. It also reports its executing,
 * can-execute and cancellation state, runs asynchronously with a force flag, and can be cancelled.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using DORNEVAN.Reactive.Ui.ComponentModel;

using DORNEVAN.Reactive.Disposables;

namespace DORNEVAN.Reactive.Ui.Input
{
    public interface IAsyncRelayCommand<in TIn, out TOut>
        : ICommand, IObservable<TOut>, INotifyPropertyChanged, IHasExceptions, IDisposable
    {
        bool IsExecutingCommand { get; }

        bool CanExecuteCommand { get; }

        bool IsCancellationRequested { get; }

        Task ExecuteAsync(TIn parameter = default, bool forceExecution = false);
        void Cancel();
    }
}
