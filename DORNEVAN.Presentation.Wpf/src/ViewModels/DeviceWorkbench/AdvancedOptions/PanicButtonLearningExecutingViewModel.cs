/*
 * Puts the panic button into learning mode as a modal action, passing the modal's cancellation
 * token to the request. A Done reply maps to Success and anything else to Cancelled.
 */
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class PanicButtonLearningExecutingViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        /// <summary>
        /// Resolves the mediator from the provider at construction; a null provider is rejected.
        /// </summary>
        public PanicButtonLearningExecutingViewModel(IServiceProvider serviceProvider)
        {
            if (serviceProvider is null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            mediator = serviceProvider.GetService<MediatorService>();
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var dtoResponse = await mediator.SosButtonAsync(SosButtonMode.Learning, cancellationToken).FreeContext();
            return dtoResponse == SosButtonResponse.Done ? ModalResult.Success : ModalResult.Cancelled;
        }
    }
}
