/*
 * Classic-format firmware: pairs an STMFirmwareInfo with its IntelHexBinaries and tags the base as
 * Classic, the type SelectByExtension gives to .bin and .hex paths.
 */
using HexLib.Binary;
using IglaLib;

namespace DORNEVAN.Bussiness.Domain.Firmware;

public class ClassicFirmwareModel : BaseFirmwareModel
{
    public STMFirmwareInfo FirmwareInfo { get; }
    public IntelHexBinaries FirmwareBinaries { get; }

    public ClassicFirmwareModel(STMFirmwareInfo firmwareInfo, IntelHexBinaries firmwareBinaries) : base(
        FirmwareType.Classic)
    {
        FirmwareInfo = firmwareInfo;
        FirmwareBinaries = firmwareBinaries;
    }
}
