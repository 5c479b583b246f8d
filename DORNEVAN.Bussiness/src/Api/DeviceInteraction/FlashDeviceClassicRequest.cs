/*
 * Query to flash a device from classic firmware: the STM firmware info plus the Intel HEX
 * binaries, answered with a plain Result. Both inputs throw if null, and it shares
 * IFlashDeviceRequestMarker with the PlatformX and StmX requests.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using HexLib.Binary;
using IglaLib;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class FlashDeviceClassicRequest :
    IFlashDeviceRequestMarker,
    IQuery<Result>
{
    public STMFirmwareInfo Info { get; }
    public IntelHexBinaries HexBinaries { get; }

    public FlashDeviceClassicRequest(STMFirmwareInfo info, IntelHexBinaries hexBinaries)
    {
        Info = info ?? throw new ArgumentNullException(nameof(info));
        HexBinaries = hexBinaries ?? throw new ArgumentNullException(nameof(hexBinaries));
    }
}
