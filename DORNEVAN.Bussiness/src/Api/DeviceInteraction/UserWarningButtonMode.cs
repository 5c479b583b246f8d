using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[Flags]
public enum UserWarningButtonMode
{
    Training = 1 << 0,
    Erase = 1 << 1,
    Status = 1 << 2,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Learn = Training,
    Clean = Erase,
}
