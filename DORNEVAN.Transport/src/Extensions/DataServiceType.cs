namespace DORNEVAN.Transport.Extensions;

/// <summary>
/// Selects which device information value PullFromServiceAsync reads.
/// </summary>
public enum DataServiceType
{
    RFRevisionService,
    RFVersionService,
    RFSerialNumberService,
    // Names DORNEVAN.Bussiness and DORNEVAN.Transport.RF.Bluegiga use: the device information characteristics (software revision,
    // firmware version, serial number / manufactory info).
    SoftRevision = RFRevisionService,
    SoftwareRevision = RFRevisionService,
    SoftVersion = RFVersionService,
    FirmwareVersion = RFVersionService,
    SerialNumber = RFSerialNumberService,
    ManufactoryInfo = RFSerialNumberService,
}
