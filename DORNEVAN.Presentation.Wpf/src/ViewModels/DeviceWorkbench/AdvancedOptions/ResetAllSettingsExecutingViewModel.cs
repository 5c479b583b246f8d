/*
 * Resets all settings through the shared reset flow, with a 30-second limit and a 30-step
 * countdown.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Mediator;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class ResetAllSettingsExecutingViewModel : ResetSettingsBaseExecutingViewModel
    {
        public ResetAllSettingsExecutingViewModel(IServiceProvider serviceProvider)
            : base(serviceProvider, 30, ResetUserSettingsFlags.All)
        { }
    }
}
