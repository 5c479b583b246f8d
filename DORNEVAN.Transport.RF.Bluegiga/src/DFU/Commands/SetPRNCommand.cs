/*
 * Sends a PRN value to the device over the secure DFU control point and reports whether the device
 * accepted it. Invoke follows the same steps as the select command: it looks up the control point
 * in the cache and enables notifications if needed. It then writes the three-byte request, waits
 * up to five seconds for the reply, and returns the Result of DfuError.CheckDFUResponse unchanged.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using Bluegiga.BLE.Events.ATTClient;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

internal sealed class SetPRNCommand
{
    private readonly BluegigaLowLevelDevice device;
    private readonly CharacteristicsCache cache;

    public SetPRNCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
    {
        this.device = device;
        this.cache = cache;
    }

    public async ValueTask<Result> Invoke(int PRN, CancellationToken cancellationToken)
    {
        OptionalValue<CharacteristicHandle> securedCharacteristicHandle =
            cache.Select(CharacteristicType.SecureDfuControlPoint);

        if (!securedCharacteristicHandle.HasValue)
        {
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is not supported by device");
        }

        CharacteristicHandle characteristic = securedCharacteristicHandle.Value;

        if (!characteristic.IsValid)
        {
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is in invalid state (parsing problem)");
        }

        if (!characteristic.IsNotifying)
        {
            Result inited =
                await device.InitCharacteristicAsync(characteristic, CccValue.Notify, cancellationToken)
                    .ConfigureAwait(false);

            if (!inited)
            {
                return new InvalidOperationException(
                    "Unable to switch DFU characteristic to intication", inited.Exception);
            }
        }

        Result<AttributeValueEventArgs> requested = await device
            .WriteToAttributeAndWaitAsync(BuildSetPRNCommand(PRN), characteristic.Handle,
                TimeSpan.FromSeconds(5), cancellationToken)
            .ConfigureAwait(false);

        if (!requested)
        {
            return new InvalidOperationException(
                "Failed to run PRN command in secure DFU", requested.Exception);
        }

        AttributeValueEventArgs valueResult = requested.Value;

        return DfuError.CheckDFUResponse(valueResult);
    }
    
    /// <summary>
    /// Encodes the value as 0x02 followed by its low 16 bits in little-endian order. For example,
    /// PRN 300 (0x012C) becomes {0x02, 0x2C, 0x01}. Any bits above the lowest 16 are dropped.
    /// </summary>
    internal static byte[] BuildSetPRNCommand(int PRN)
    {
        return new byte[]
        {
            0x02,
            (byte) (PRN & 0xFF),
            (byte) ((PRN >> 8) & 0xFF)
        };
    }
}
