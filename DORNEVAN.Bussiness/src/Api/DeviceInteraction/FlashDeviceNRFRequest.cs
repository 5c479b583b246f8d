/*
 * Query to flash a device through Nordic secure DFU from an archive string and its manifest; it
 * lacks IFlashDeviceRequestMarker and stores both values unchecked.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class FlashDeviceNRFRequest :
    IQuery<Result>
{
    public readonly string Archive;
    public readonly SecureDfuManifest Manifest;

    public FlashDeviceNRFRequest(string archive, SecureDfuManifest manifest)
    {
        Archive = archive;
        Manifest = manifest;
    }
}
