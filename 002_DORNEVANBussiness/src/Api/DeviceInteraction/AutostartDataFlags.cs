using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[Flags]
public enum AutostartDataFlags 
{
    In = 1 << 1,
    Out = 1 << 2,
    Id = 1 << 3,
}
