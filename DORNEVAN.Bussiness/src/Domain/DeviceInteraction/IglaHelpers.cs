/*
 * Tells whether a transfer to DEST_NRF targets a device whose NRF firmware version equals 7.2.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

using Author;
using IglaLib;

using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public static class IglaHelpers
{
    #region Aliases

    private static readonly FirmwareNumericVersion NRF72FirmwareNumericVersion = new FirmwareNumericVersion(7, 2);

    #endregion

    #region Methods

    /// <summary>
    /// Null properties throw ArgumentNullException. Otherwise the result is true only for DEST_NRF
    /// with a version equal to 7.2, so 7.3 does not match.
    /// </summary>
    public static bool IsDeviceRequiresNRF72Workaround(DEST_CODE server, IDeviceProperties? properties)
    {
        if(properties == null)
            throw new ArgumentNullException(nameof(properties));
        var toNRF = server == DEST_CODE.DEST_NRF;
        var version = properties.NRFVersionProperty.Value;
        return toNRF && version.Equals(NRF72FirmwareNumericVersion);
    }

    #endregion
}
