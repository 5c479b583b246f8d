/*
 * Checks the radio HID state before a pairing-mode request and returns that state together with
 * the modal outcome, so the caller receives both.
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
    /// <summary>
    /// Pairs the radio HID state read at the start with the modal outcome; both fields are readonly
    /// and set once.
    /// </summary>
    public class PhonePairingModeResult
    {
        public readonly RadioHidState Radio;
        public readonly ModalResult Result;

        public PhonePairingModeResult(RadioHidState radio, ModalResult result)
        {
            Radio = radio;
            Result = result;
        }
    }

    public class PhonesPairingModeViewModel : AbstractExecutingViewModelWithCustomResult<PhonePairingModeResult>
    {
        private readonly MediatorService mediator;

        public PhonesPairingModeViewModel(IServiceProvider serviceProvider)
        {
            if (serviceProvider is null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            mediator = serviceProvider.GetService<MediatorService>();
        }

        protected override async Task<PhonePairingModeResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var hidState = await mediator.RadioHidStateAsync(cancellationToken).FreeContext();

            // An Incompatible radio stops here with Failure, and no pairing-mode request is sent.
            if (hidState == RadioHidState.Incompatible)
            {
                return new PhonePairingModeResult(hidState, ModalResult.Failure);
            }

            var dtoResponse = await mediator.KeyFobsPairingModeAsync(KeyFobsPairing.Cancell, cancellationToken).FreeContext();
            // Otherwise, the outcome follows IsInPairingMode of the second reply, true giving
            // Success and false Cancelled; the HID state is returned either way.
            return new PhonePairingModeResult(hidState, dtoResponse.IsInPairingMode ? ModalResult.Success : ModalResult.Cancelled);
        }
    }
}
