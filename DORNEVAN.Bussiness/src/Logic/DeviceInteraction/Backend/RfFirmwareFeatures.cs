/*
 * Helpers for RF firmware: a version check for whether manufactory info is supported, and a parser
 * that turns a software revision byte string into a date.
 */
using System.Runtime.CompilerServices;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class RfFirmwareFeatures
{
    public static bool IsManufactoryInfoSupported(FirmwareNumericVersion version)
    {
        // Versions 2.2 and later, 3.3 and later, and any major version of 4 or above give true;
        // for example, 3.2 gives false and 3.3 gives true. Any other version below 4, such as 2.1
        // or 1.x, gives false.
        return version.MajorVersion switch
        {
            2 when version.MinorVersion > 1 => true,
            3 when version.MinorVersion > 2 => true,
            < 4 => false,
            _ => true
        };
    }

    //@formatter:off
    [SkipLocalsInit]
    public static DateTime GetDateFromSoftwareRevision(byte[] revision)
    {
        DateTime result = default;
        var revisionString = System.Text.Encoding.UTF8.GetString(revision);

        // A five-character revision gets a leading "1", so "50101" becomes "150101" and parses as
        // 2015-01-01.
        if (revisionString.Length == 5) // dirty hack
            revisionString = revisionString.Insert(0, "1");

        if (string.IsNullOrWhiteSpace(revisionString))
            return result;

        // Non-digits are removed, and what remains must be exactly yyMMdd; on failure the result
        // is default(DateTime).
        revisionString = new string(revisionString.Where(char.IsDigit).ToArray());
        if (!DateTime.TryParseExact(revisionString, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out result))
            result = default;

        return result;
    }
    //@formatter:on
}
