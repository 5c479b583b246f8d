/*
 * Sends the user warning button command in Clean mode through the mediator as a modal executing
 * step. Only an Ok result maps to ModalResult.Success; every other result becomes Failure. A null
 * service provider throws ArgumentNullException before the mediator is resolved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Mediator;

using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;

using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public sealed class UserWarningButtonCleanExecutingViewModel : AbstractExecutingViewModel
    {
        private readonly MediatorService mediator;

        public UserWarningButtonCleanExecutingViewModel(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            this.mediator = serviceProvider.GetRequiredService<MediatorService>();
        }

        protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken)
        {
            var result = await mediator.UserWarningButtonAsync(UserWarningButtonMode.Clean, cancellationToken).FreeContext();
            // The comparison is against Ok only, so any other value of result.Result counts as
            // Failure.
            return result.Result == UserWarningButtonResult.Ok ? ModalResult.Success : ModalResult.Failure;
        }
    }
}
