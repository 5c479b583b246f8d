using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    [Flags]
    public enum ResetUserSettingsFlags
    {
        /// <summary>
        /// Single bits that combine: ResetUser is 1|2 = 3 and ResetAll is 1|2|4 = 7.
        /// </summary>
        StmRestore = 0x01,
        NRFRestore = 0x02,
        IncludeHardware = 0x04,
        ResetUser = StmRestore | NRFRestore,
        ResetAll = StmRestore | NRFRestore | IncludeHardware,
        // Names the app (DORNEVAN.Presentation.Wpf) uses
        UserSettings = StmRestore,
        Password = NRFRestore,
        All = ResetAll,
    }
}
