/*
 * Modal step that asks the mediator to enter service mode type 1 and turns the reply into a modal
 * result. The mediator is resolved from the service provider in the constructor, which throws on a
 * null provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class ServiceModeExecutingViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        public ServiceModeExecutingViewModel(IServiceProvider serviceProvider)
        {
            _ = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

            mediator = serviceProvider.GetRequiredService<MediatorService>();
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var response = await mediator.ServiceModeAsync(ServiceModeType.EnterServiceModeType1, cancellationToken).FreeContext();
            // Only ServiceModeResponse.Success maps to ModalResult.Success; every other response
            // value becomes Fail.
            return response == ServiceModeResponse.Success ? ModalResult.Success : ModalResult.Fail;
        }
    }
}
