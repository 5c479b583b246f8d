/*
 * Names three RF data services as enum values: revision, version and serial number.
 */
namespace DORNEVAN.Transport;

public enum DataServiceType
{
    RFRevisionService,
    RFVersionService,
    RFSerialNumberService,
}
