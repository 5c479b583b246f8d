/*
 * Query to flash a device from an StmX image given as header, metadata and binaries sections,
 * answered with a plain Result; same shape and flash marker as FlashDevicePlatformXRequest, values
 * stored unchecked.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using IglaLib.StmX;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class FlashDeviceStmXRequest :
    IFlashDeviceRequestMarker,
    IQuery<Result>
{
    public readonly HeaderSection Header;
    public readonly MetadataSection Metadata;
    public readonly XBinBinaries Binaries;

    public FlashDeviceStmXRequest(HeaderSection header, MetadataSection metadata, XBinBinaries binaries)
    {
        Header = header;
        Metadata = metadata;
        Binaries = binaries;
    }
}
