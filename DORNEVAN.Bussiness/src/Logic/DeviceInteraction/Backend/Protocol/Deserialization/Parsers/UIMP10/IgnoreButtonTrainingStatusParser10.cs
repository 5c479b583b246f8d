/*
 * Turns the first byte of an ignore-button-training status response into a Result by comparing it
 * as a TRG value. Any value numerically at or below TRG_READY is success, TRG_CANCELED is a
 * cancellation, and anything else is an undetermined state.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on ignore button training (stop) command;
/// valid only for protocol version `1.0`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStatusParser10
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for ignore button training (stop) response; awaiting [{1}]");
        }

        var trainingStatus = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));
        // The test is on raw byte values, so every TRG code not greater than TRG_READY succeeds,
        // not only TRG_READY itself.
        if (((byte)trainingStatus) <= (byte)TRG.TRG_READY)
        {
            return Result.Ok();
        }
        else if (trainingStatus == TRG.TRG_CANCELED)
        {
            return new OperationCanceledException(
                "Ignore button training has been cancelled on device");
        }

        return new InvalidOperationException(
            "Unable to determinte status device after trying to stop ignore button training request");
    }
}
