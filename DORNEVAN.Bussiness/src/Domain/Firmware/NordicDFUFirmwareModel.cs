/*
 * Nordic DFU firmware: keeps the archive string and its SecureDfuManifest, tagged as NordicDFU,
 * the type SelectByExtension gives to .zip paths.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.Firmware;

public sealed class NordicDFUFirmwareModel : BaseFirmwareModel
{
    public string Archive { get; private set; }
    public SecureDfuManifest Manifest { get; }

    public NordicDFUFirmwareModel(string archive, SecureDfuManifest manifest) : base(FirmwareType.NordicDFU)
    {
        Archive = archive;
        Manifest = manifest;
    }
}
