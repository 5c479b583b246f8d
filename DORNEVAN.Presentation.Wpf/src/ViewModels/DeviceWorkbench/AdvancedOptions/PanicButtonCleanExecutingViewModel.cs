/*
 * Sends an Sos reset as a modal action and reports Success only when the device answers Done.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class PanicButtonCleanExecutingViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        public PanicButtonCleanExecutingViewModel(MediatorService mediator)
        {
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var dtoResponse = await mediator.SosButtonAsync(SosButtonMode.Reset).FreeContext();
            // Every other SosButtonResponse maps to Cancelled.
            return dtoResponse == SosButtonResponse.Done ? ModalResult.Success : ModalResult.Cancelled;
        }
    }
}
