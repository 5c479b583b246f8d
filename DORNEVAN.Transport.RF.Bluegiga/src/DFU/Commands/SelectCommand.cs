/*
 * Runs the select step of the secure DFU exchange over the control point characteristic and
 * decodes the reply into maximum object size, current offset and CRC32. Invoke looks the
 * characteristic up in the shared CharacteristicsCache and turns on notifications when they are
 * off. It then writes the two-byte request built by BuildSelectCommand and waits up to five
 * seconds for the answering attribute value. The reply must pass DfuError.CheckDFUResponse before
 * ParseGetCrcResponse reads its payload. Every failure is returned as an exception inside Result
 * rather than thrown.
 */
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using Bluegiga.BLE.Events.ATTClient;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

internal enum SelectCommandType : byte
{
    CommmandObject = 0x01,
    DataObject = 0x02,
}

/// <summary>
/// Values decoded from the reply payload, in the order they appear on the wire.
/// </summary>
internal readonly record struct SelectCommandResult(int MaxSize, int Offset, int CRC32);

internal sealed class SelectCommand
{
    private readonly BluegigaLowLevelDevice device;
    private readonly CharacteristicsCache cache;

    public SelectCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
    {
        this.device = device;
        this.cache = cache;
    }

    public async ValueTask<Result<SelectCommandResult>> Invoke(SelectCommandType commandType,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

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

        // The reply is awaited as an attribute value event on this characteristic, so
        // notifications are enabled first when the cached handle says they are off.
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
            .WriteToAttributeAndWaitAsync(BuildSelectCommand(commandType), characteristic.Handle,
                TimeSpan.FromSeconds(5), cancellationToken)
            .ConfigureAwait(false);

        if (!requested)
        {
            return new InvalidOperationException(
                "Failed to run command selection in secure DFU", requested.Exception);
        }

        AttributeValueEventArgs valueResult = requested.Value;

        Result checkValue = DfuError.CheckDFUResponse(valueResult);

        if (!checkValue)
        {
            return new InvalidOperationException(
                "Failed to successfully complete command selection in secure DFU", checkValue.Exception);
        }

        // The first three bytes of the reply are not part of the parsed payload; only the bytes
        // after them go to ParseGetCrcResponse.
        return ParseGetCrcResponse(valueResult.value.AsSpan(3));
    }

    /// <summary>
    /// Produces two bytes: 0x06 followed by the object type, so DataObject gives {0x06, 0x02}.
    /// </summary>
    internal static byte[] BuildSelectCommand(SelectCommandType commandType)
    {
        return new byte[]
        {
            0x06,
            (byte) commandType
        };
    }

    /// <summary>
    /// Expects at least 12 bytes holding three little-endian 32-bit integers: max size at bytes
    /// 0–3, offset at 4–7 and CRC32 at 8–11. Bytes beyond the twelfth are ignored. For example, a
    /// span starting 00 02 00 00 yields MaxSize 512.
    /// </summary>
    internal static Result<SelectCommandResult> ParseGetCrcResponse(ReadOnlySpan<byte> span)
    {
        if (span.Length < 12)
        {
            return new InvalidOperationException(
                $"Insuffcient length for select command response; actual: [{span.Length}]; awaiting: [{12}]");
        }

        int maxSize;
        bool maxSizeResult = BinaryPrimitives.TryReadInt32LittleEndian(span[..4], out maxSize);

        if (!maxSizeResult)
        {
            return new InvalidOperationException("Failed to read maxSize from select command packet");
        }

        int offset;
        bool offsetResult = BinaryPrimitives.TryReadInt32LittleEndian(span.Slice(4, 4), out offset);

        if (!offsetResult)
        {
            return new InvalidOperationException("Failed to read offset from select command packet");
        }

        int crc32;
        bool crc32Result = BinaryPrimitives.TryReadInt32LittleEndian(span.Slice(8, 4), out crc32);

        if (!crc32Result)
        {
            return new InvalidOperationException("Failed to read CRC32 from select command packet");
        }

        return new SelectCommandResult(maxSize, offset, crc32);
    }
}
