/*
 * Holds two device state flags, Bootloader and CanRefresh, as an immutable value set once in the
 * constructor.
 */
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

[StructLayout(LayoutKind.Auto)]
public readonly struct GetStateResult
{
    public readonly bool Bootloader;
    public readonly bool CanRefresh;

    public GetStateResult(bool bootloader, bool canRefresh)
    {
        Bootloader = bootloader;
        CanRefresh = canRefresh;
    }
}
