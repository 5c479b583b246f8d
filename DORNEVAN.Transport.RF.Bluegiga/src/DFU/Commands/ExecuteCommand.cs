/*
 * Asks the device to execute the current DFU object by writing the single byte held in CExecute to
 * the secure DFU control point. The flow matches the other control point commands: return early on
 * cancellation, then find and validate the cached characteristic. Notifications are switched on if
 * they are off. The method then writes and waits up to five seconds for the reply, which
 * DfuError.CheckDFUResponse turns into the Result.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

internal sealed class ExecuteCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
    /// <summary>
    /// Shared static payload used by every call, so its contents must never be changed.
    /// </summary>
    private static readonly byte[] CExecute = [4];

    public async ValueTask<Result> Invoke(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);
        var characteristicResult = cache.Select(CharacteristicType.SecureDfuControlPoint);
        if (!characteristicResult.HasValue)
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is not supported by device");
        var characteristic = characteristicResult.Value;
        if (!characteristic.IsValid)
            return new NotSupportedException(
                "Unable to find secure DFU; characteristic is in invalid state (parsing problem)");
        // Notifications are set up only once per characteristic state; later calls skip this
        // write.
        if (!characteristic.IsNotifying)
        {
            var initialResult =
                await device.InitCharacteristicAsync(characteristic, CccValue.Notify, cancellationToken)
                    .ConfigureAwait(false);
            if (!initialResult)
                return new InvalidOperationException(
                    "Unable to switch DFU characteristic to intication", initialResult.Exception);
        }

        var attributeRes = await device
            .WriteToAttributeAndWaitAsync(CExecute, characteristic.Handle, TimeSpan.FromSeconds(5), cancellationToken)
            .ConfigureAwait(false);
        if (!attributeRes)
            return new InvalidOperationException(
                "Failed to run command execution in secure DFU", attributeRes.Exception);
        var response = attributeRes.Value;
        return DfuError.CheckDFUResponse(response);
    }
}
