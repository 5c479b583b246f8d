/*
 * Pairs a display name with a CultureInfo. Two instances are equal only when they hold the very
 * same CultureInfo object, whatever their names; the hash follows the CultureInfo.
 */
using System.Globalization;

namespace DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;

public class AppLanguage
{
    public AppLanguage(string name, CultureInfo cultureInfo)
    {
        Name = name;
        CultureInfo = cultureInfo;
    }

    public string Name { get; }

    public CultureInfo CultureInfo { get; }

    public override bool Equals(object? obj)
    {
        if (obj is AppLanguage c && ReferenceEquals(c.CultureInfo, CultureInfo))
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode() => CultureInfo.GetHashCode();

    public override string ToString() => Name;
}
