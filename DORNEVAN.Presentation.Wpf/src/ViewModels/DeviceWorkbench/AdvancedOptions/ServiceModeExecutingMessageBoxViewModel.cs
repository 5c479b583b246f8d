/*
 * Modal message box step that detaches from the current device through the mediator, which it
 * resolves from the service provider at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class ServiceModeExecutingMessageBoxViewModel : AbstractExecutingMessageBoxViewModel
    {
        private readonly MediatorService mediator;

        public ServiceModeExecutingMessageBoxViewModel(IServiceProvider serviceProvider)
        {
            _ = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

            mediator = serviceProvider.GetRequiredService<MediatorService>();
        }

        protected override async Task<ModalResult> Execute(CancellationToken cancellationToken)
        {
            // Success is returned once the detach completes and its reply is not inspected; an
            // exception or cancellation propagates out of Execute instead.
            await mediator.DetachFromCurrentDeviceAsync(cancellationToken);
            return ModalResult.Success;
        }
    }
}
