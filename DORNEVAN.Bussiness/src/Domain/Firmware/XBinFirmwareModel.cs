/*
 * Copies the header, metadata and binaries sections out of an XBinFile when it is constructed and
 * tags the base as XBin. The model holds only those three values and does not keep the XBinFile
 * itself.
 */
using IglaLib.StmX;

namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// Represents firmware data model.
/// </summary>
/// <seealso cref="XBinFile"/>
public class XBinFirmwareModel : BaseFirmwareModel
{
    public HeaderSection Header { get; private set; }
    public MetadataSection Metadata { get; private set; }
    public XBinBinaries Binaries { get; private set; }

    public XBinFirmwareModel(XBinFile firmware) : base(FirmwareType.XBin)
    {
        Header = firmware.Header;
        Metadata = firmware.Metadata;
        Binaries = firmware.Binaries;
    }
}
