/*
 * Query to flash a device from an XBin image given as header, metadata and binaries sections,
 * answered with a plain Result. Its fields and constructor match FlashDeviceStmXRequest, it
 * carries the same flash marker, and its values are stored without null checks.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using HexLib.Binary;
using IglaLib;
using IglaLib.StmX;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class FlashDevicePlatformXRequest :
    IFlashDeviceRequestMarker,
    IQuery<Result>
{
    public readonly HeaderSection Header;
    public readonly MetadataSection Metadata;
    public readonly XBinBinaries Binaries;

    public FlashDevicePlatformXRequest(HeaderSection header, MetadataSection metadata, XBinBinaries binaries)
    {
        Header = header;
        Metadata = metadata;
        Binaries = binaries;
    }
}
