using System.Text;

namespace DORNEVAN.Transport.Can.CanProg.Internal.Commands;

/// <summary>
/// Adapter text commands, see the README ("CAN programmer adapter protocol").
/// </summary>
internal static class CommandBuilder
{
    /// <summary>
    /// "$" + mode (N normal, S silent) + speed code ('0'-'9' in CanSpeed order, '?' unknown) + "\n";
    /// "$S?\n" asks the adapter to detect the bus speed.
    /// </summary>
    public static int BuildSetSpeedCommand(Span<byte> buffer, DirectStatus status, CanSpeed speed)
    {
        buffer[0] = (byte)'$';
        buffer[1] = (byte)DirectStatusConverter.ToChar(status);
        buffer[2] = speed == CanSpeed.Unknown ? (byte)'?' : (byte)('0' + (int)speed);
        buffer[3] = (byte)'\n';
        return 4;
    }

    /// <summary>
    /// "$F" + filter type (M mask, L list) + id kind ('0' standard, '1' extended) + id and mask as
    /// eight hex digits each + "\n".
    /// </summary>
    public static int BuildSetFilterCommand(Span<byte> buffer, FilterDescription filter) =>
        Encoding.ASCII.GetBytes($"$F{FilterTypeConverter.ToChar(filter.Type)}{(uint)filter.IdType}{filter.Id:X8}{filter.Mask:X8}\n", buffer);
}
