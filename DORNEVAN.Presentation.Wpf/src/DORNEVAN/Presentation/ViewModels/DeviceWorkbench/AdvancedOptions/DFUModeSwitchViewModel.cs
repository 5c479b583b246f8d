/*
 * Runs the device switch to DFU mode through the mediator as a modal executing step. Ok maps to
 * ModalResult.Success. Error, and any other response, map to Failure. The mediator is resolved
 * once in the constructor, and a null service provider throws ArgumentNullException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Mediator;
using DORNEVAN.Common.Async;

using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Bussiness;

using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public sealed class DFUModeSwitchViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        public DFUModeSwitchViewModel(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            this.mediator = serviceProvider.GetRequiredService<MediatorService>();
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var result = await this.mediator.DFUModeSwitchAsync(cancellationToken).FreeContext();

            // The discard arm makes any response added later count as Failure instead of throwing.
            return result switch
            {
                Bussiness.Api.DeviceInteraction.DFUModeSwitchResponse.Ok => ModalResult.Success,
                Bussiness.Api.DeviceInteraction.DFUModeSwitchResponse.Error => ModalResult.Failure,
                _ => ModalResult.Failure,
            };
        }
    }
}
