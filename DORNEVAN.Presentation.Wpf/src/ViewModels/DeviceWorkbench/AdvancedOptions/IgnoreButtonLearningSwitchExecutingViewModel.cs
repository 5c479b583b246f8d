/*
 * Sends the ignore-button Init request each time the view appears and pushes the device's reply
 * through CanGoNext, so a subscriber can continue with that response. It is declared as a modal
 * view producing an IgnoreButtonResponse.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class IgnoreButtonLearningSwitchExecutingViewModel : ObservableViewModel, IModalView<IgnoreButtonResponse>
    {
        private readonly MediatorService mediator;
        private readonly ISubject<IgnoreButtonResponse> canGoNextSubject;

        public IgnoreButtonLearningSwitchExecutingViewModel(MediatorService mediator)
        {
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));

            // A plain Subject keeps no value, so only subscribers present when the reply arrives
            // receive it.
            canGoNextSubject = new Subject<IgnoreButtonResponse>();
        }

        public IObservable<IgnoreButtonResponse> CanGoNext => canGoNextSubject;

        protected override void OnViewAppeared(ICollection<IDisposable> disposables)
        {
            // Each appearance schedules one Init request, tied to the view's disposables.
            TaskEx.RunScheduled(TaskEx.DefaultFactory, ExecuteWhenActionExecuted).DisposeWith(disposables);
        }

        private Task<IgnoreButtonResponse> ExecuteActionAsync(CancellationToken cancellationToken) => mediator.IgnoreButtonRequest(IgnoreButtonMode.Init, cancellationToken).AsTask();

        private async Task ExecuteWhenActionExecuted(CancellationToken cancellationToken)
        {
            var dtoResponse = await ExecuteActionAsync(cancellationToken).FreeContext();
            canGoNextSubject.OnNext(dtoResponse);
        }
    }
}
