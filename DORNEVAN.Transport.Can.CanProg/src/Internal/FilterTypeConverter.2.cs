/*
 * Maps FilterType to its letter code and back: L for ById and M for ByMask.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class FilterTypeConverter
{
    public static char ToChar(FilterType type)
    {
        // Any other type gives a space; in FromChar, any other letter gives Unknown.
        return type switch
        {
            FilterType.ById => 'L',
            FilterType.ByMask => 'M',
            _ => ' '
        };
    }

    public static FilterType FromChar(char type)
    {
        return type switch
        {
            'L' => FilterType.ById,
            'M' => FilterType.ByMask,
            _ => FilterType.Unknown
        };
    }
}
