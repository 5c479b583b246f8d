/*
 * Combinable flags selecting button training, erasing or a status query.
 */
using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[Flags]
public enum UserAlternativeServiceButtonMode
{
    Training = 1 << 0,
    Erase = 1 << 1,
    Status = 1 << 2,
}
