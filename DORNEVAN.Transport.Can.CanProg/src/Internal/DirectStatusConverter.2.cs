/*
 * Converts between DirectStatus and its one-letter code, N for Normal and S for Silent.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal static class DirectStatusConverter
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static char ToChar(DirectStatus status)
    {
        // Any other status, Unknown included, becomes a space.
        return status switch
        {
            DirectStatus.Normal => 'N',
            DirectStatus.Silent => 'S',
            _ => ' '
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DirectStatus FromChar(char status)
    {
        // Any other letter gives Unknown.
        return status switch
        {
            'N' => DirectStatus.Normal,
            'S' => DirectStatus.Silent,
            _ => DirectStatus.Unknown
        };
    }
}
