/*
 * Puts the device into key fob pairing mode as a modal action, succeeding only when the reply says
 * the device is in pairing mode.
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
    public class KeyFobsPairingModeViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        /// <summary>
        /// Resolves the mediator from the provider instead of taking it directly; a null provider
        /// is rejected.
        /// </summary>
        public KeyFobsPairingModeViewModel(IServiceProvider serviceProvider)
        {
            if (serviceProvider is null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            mediator = serviceProvider.GetService<MediatorService>();
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var dtoResponse = await mediator.KeyFobsPairingModeAsync(KeyFobsPairing.Set, cancellationToken).FreeContext();
            // A reply with IsInPairingMode false closes the modal as Cancelled, not Failure.
            return dtoResponse.IsInPairingMode ? ModalResult.Success : ModalResult.Cancelled;
        }
    }
}
