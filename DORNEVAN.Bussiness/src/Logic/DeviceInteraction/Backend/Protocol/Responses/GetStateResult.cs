/*
 * Carries two device state flags, bootloader and can-refresh, and formats both in ToString.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public class GetStateResult
{
    public Boolean Bootloader { get; }
    public Boolean CanRefresh { get; }

    public GetStateResult(bool bootloader, bool canRefresh)
    {
        Bootloader = bootloader;
        CanRefresh = canRefresh;
    }

    public override string ToString()
    {
        return $"Bootloader: [{Bootloader}], CanRefresh: [{CanRefresh}]";
    }
}
