/*
 * Builds and sends the secure DFU request that creates an object of a given type and size on the
 * device, returning the device's verdict as a Result. Invoke validates its inputs and looks the
 * control point up in the shared cache. It switches on notifications if needed, then writes the
 * packet and waits up to five seconds for the reply, which DfuError.CheckDFUResponse judges.
 * GetCommandPacket is static, so the byte layout can be built without a device.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

internal sealed class CreateCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
    public async ValueTask<Result> Invoke(CreateCommandType commandType, int size,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);
        // Zero or negative sizes are refused before any radio traffic.
        if (size <= 0)
            return new ArgumentOutOfRangeException(nameof(size), "Size of command must be greater than zero");
        var characteristicResult = cache.Select(CharacteristicType.SecureDfuControlPoint);
        if (!characteristicResult.HasValue)
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is not supported by device");
        var characteristic = characteristicResult.Value;
        if (!characteristic.IsValid)
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is in invalid state (parsing problem)");
        // Notifications are enabled before writing because the write waits for the reply on this
        // characteristic.
        if (!characteristic.IsNotifying)
        {
            var initialResult =
                await device.InitCharacteristicAsync(characteristic, CccValue.Notify, cancellationToken)
                    .ConfigureAwait(false);
            if (!initialResult)
                return new InvalidOperationException(
                    "Unable to switch DFU characteristic to intication", initialResult.Exception);
        }

        var packet = GetCommandPacket(commandType, size);
        var attributeRes = await device
            .WriteToAttributeAndWaitAsync(packet, characteristic.Handle, TimeSpan.FromSeconds(5), cancellationToken)
            .ConfigureAwait(false);
        if (!attributeRes)
            return new InvalidOperationException(
                "Failed to create command in secure DFU", attributeRes.Exception);
        var response = attributeRes.Value;
        return DfuError.CheckDFUResponse(response);
    }

    /// <summary>
    /// Layout is a fixed leading byte 0x01, the object type byte, then the size as four
    /// little-endian bytes; for example, size 4096 (0x1000) gives 01, type, 00, 10, 00, 00.
    /// </summary>
    internal static byte[] GetCommandPacket(CreateCommandType commandType, int size)
    {
        return [0x01, (byte)commandType, (byte)(size & 0xFF), (byte)((size >> 8) & 0xFF), (byte)((size >> 16) & 0xFF), (byte)((size >> 24) & 0xFF)];
    }
}
