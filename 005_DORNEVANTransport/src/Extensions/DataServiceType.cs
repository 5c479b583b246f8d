namespace DORNEVAN.Transport.Extensions;

/// <summary>
/// Selects which device information value PullFromServiceAsync reads.
/// </summary>
public enum DataServiceType
{
    RFRevisionService,
    RFVersionService,
    RFSerialNumberService
}
