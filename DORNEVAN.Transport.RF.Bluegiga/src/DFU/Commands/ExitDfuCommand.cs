/*
 * Sends an empty payload to the secure DFU control point and reports whether the device's reply
 * passes DfuError.CheckDFUResponse. The steps mirror the other control point commands: it bails
 * out early on cancellation and requires a cached characteristic that parsed correctly. It
 * switches on notifications when they are off so the reply can be received, then writes and waits
 * up to five seconds. Failures found by these checks come back as exceptions inside the Result
 * rather than being thrown.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

internal sealed class ExitDfuCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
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
        if (!characteristic.IsNotifying)
        {
            var initialResult =
                await device.InitCharacteristicAsync(characteristic, CccValue.Notify, cancellationToken)
                    .ConfigureAwait(false);
            if (!initialResult)
                return new InvalidOperationException(
                    "Unable to switch DFU characteristic to intication", initialResult.Exception);
        }

        // Array.Empty returns a shared zero-length array, so no allocation is made per call.
        var attributeRes = await device
            .WriteToAttributeAndWaitAsync(Array.Empty<byte>(), characteristic.Handle, TimeSpan.FromSeconds(5), cancellationToken)
            .ConfigureAwait(false);
        if (!attributeRes)
            return new InvalidOperationException(
                "Failed to run exit DFU command", attributeRes.Exception);
        var response = attributeRes.Value;
        return DfuError.CheckDFUResponse(response);
    }
}
