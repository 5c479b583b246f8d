/*
 * Converts a direct status to and from the single-letter code N or S. Unmatched values map to a
 * space one way and to Unknown the other, so Unknown round-trips. Matching is case-sensitive.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Driver.ComPort;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal static class DirectStatusConverter
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static char ToChar(DirectStatus status)
        => status switch
        {
            DirectStatus.Normal => 'N',
            DirectStatus.Silent => 'S',
            _ => ' ',
        };

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DirectStatus FromChar(char status)
        => status switch
        {
            'N' => DirectStatus.Normal,
            'S' => DirectStatus.Silent,
            _ => DirectStatus.Unknown,
        };
}
