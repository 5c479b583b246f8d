/*
 * Ways a filter can match; Unknown is the default zero value.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal enum FilterType
{
    Unknown,
    ByMask,
    ById
}
