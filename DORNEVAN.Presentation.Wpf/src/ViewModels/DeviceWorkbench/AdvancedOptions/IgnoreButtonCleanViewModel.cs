/*
 * Runs one ignore-button request in Set mode as a modal action and turns the device's reply status
 * into a modal result.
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
    public class IgnoreButtonCleanViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        public IgnoreButtonCleanViewModel(MediatorService mediator)
        {
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        }

        /// <summary>
        /// The cancellation token is handed on to the mediator request.
        /// </summary>
        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            // A successful clear is counted as success; any other status closes the modal as
            // cancelled.
            var dtoResponse = await mediator.IgnoreButtonRequest(IgnoreButtonMode.Set, cancellationToken).FreeContext();
            return dtoResponse.Status == IgnoreModeStatus.Success ? ModalResult.Success : ModalResult.Cancelled;
        }
    }
}
