/*
 * Resets only user settings and the password through the shared reset flow, with the same
 * 30-second limit and countdown.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Mediator;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions
{
    public class ResetUserSettingsExecutingViewModel : ResetSettingsBaseExecutingViewModel
    {
        public ResetUserSettingsExecutingViewModel(IServiceProvider serviceProvider)
            : base(serviceProvider, 30, ResetUserSettingsFlags.UserSettings | ResetUserSettingsFlags.Password)
        { }
    }
}
