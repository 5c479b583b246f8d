/*
 * Reset flags; ResetUser combines the two restore bits, and ResetAll adds IncludeHardware to them.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

[Flags]
public enum ResetDeviceSettingsFlags
{
    StmRestore = 1 << 0,
    NRFRestore = 1 << 1,
    IncludeHardware = 1 << 2,

    ResetUser = StmRestore | NRFRestore,
    ResetAll = StmRestore | NRFRestore | IncludeHardware,
}
