namespace DORNEVAN.Transport.Can.CanProg;

#pragma warning disable IDE0060 // Remove unused parameter
/// <summary>
/// Supplies the advertised local name, which is always string.Empty here.
/// </summary>
internal class CanProgAdvertisingDataService : IAdvertisingDataService
{
    /// <summary>
    /// Отдает локальное имя устройства (помещаемое в рекламный пакет)
    /// </summary>
    public string LocalName => string.Empty;
}
#pragma warning restore IDE0060 // Remove unused parameter
