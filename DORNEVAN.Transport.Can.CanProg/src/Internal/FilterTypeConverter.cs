/*
 * Maps FilterType to and from a one-character code: 'M' for ByMask and 'L' for ById, with
 * fallbacks for anything else.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class FilterTypeConverter
{
    /// <summary>
    /// Types other than ByMask and ById map to a space.
    /// </summary>
    public static char ToChar(FilterType type) => type switch
    {
        FilterType.ByMask => 'M',
        FilterType.ById => 'L',
        _ => ' '
    };

    /// <summary>
    /// Any other character, case included, maps to FilterType.Unknown, so 'l' does not mean ById.
    /// </summary>
    public static FilterType FromChar(char type) => type switch
    {
        'L' => FilterType.ById,
        'M' => FilterType.ByMask,
        _ => FilterType.Unknown
    };
}
