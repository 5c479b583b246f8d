using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[Flags]
public enum AutostartDataFlags 
{
    None = 0,
    In = 1 << 1,
    Out = 1 << 2,
    Id = 1 << 3,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    All = In | Out | Id,
}
