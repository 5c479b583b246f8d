/*
 * Modes for pairing and attaching devices, and combinable flags choosing which device data a
 * reload refreshes.
 */
using System;

using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum PairAttachedMode
{
    Software,
    Hardware,
    Siren,
}

public enum PairingMode
{
    HardwareKeyFobs,
    SoftwareKeyFobs,
    Siren,
    Relay
}

[Flags]
public enum DeviceReloadFlags
{
    Core = 1 << 0,
    StmFirmware = 1 << 1,
    NRFFirmware = 1 << 2,
    Descriptor = 1 << 3,
    SerialNumber = 1 << 4,
    ManufactoryInfo = 1 << 5,

    /// <summary>
    /// It is kept out of ReloadAll; only ReloadAllWithDisconnect adds it.
    /// </summary>
    DisconnectAfterLoad = 1 << 6,

    ReloadAll = Core | StmFirmware | NRFFirmware | Descriptor | SerialNumber | ManufactoryInfo,
    ReloadAllWithDisconnect = ReloadAll | DisconnectAfterLoad,
}
