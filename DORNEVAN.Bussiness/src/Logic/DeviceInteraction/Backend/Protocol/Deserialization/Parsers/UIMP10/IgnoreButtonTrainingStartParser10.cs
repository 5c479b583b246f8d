/*
 * Reads an ignore-button-training start response by laying IgnoreModeStartResult<TRG> over the
 * bytes. It returns the Timeout as an int unless the status is one of three failure codes, each
 * mapped to its own exception type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on ignore button training (start) command;
/// valid only for protocol version `1.0`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStartParser10
    : IUserDataProcessor<int>
{
    public Result<int> Execute(ReadOnlySpan<byte> bytes)
    {
        // The span must cover the whole struct, because both Result and Timeout are read through
        // the overlay.
        if (bytes.Length < Unsafe.SizeOf<IgnoreModeStartResult<TRG>>())
        {
            return new InvalidOperationException(
                "Insufficient length to get run command result");
        }

        ref var bytesRef = ref MemoryMarshal.GetReference(bytes);

        ref var responseData = ref Unsafe.As<byte, IgnoreModeStartResult<TRG>>(
            ref bytesRef);

        // Only TRG_ERROR, TRG_MY_ERROR and TRG_CANCELED fail; every other status, unknown values
        // included, falls through to return the timeout.
        if (responseData.Result == TRG.TRG_ERROR)
        {
            return new NotSupportedException(
                "Ignore button traning command is not supported by device");
        }
        else if (responseData.Result == TRG.TRG_MY_ERROR)
        {
            return new InvalidOperationException(
                "Error occured on executing ignore button traning command");
        }
        else if (responseData.Result == TRG.TRG_CANCELED)
        {
            return new OperationCanceledException(
                "Unable to start ignore button training on device");
        }

        // If Timeout's type can exceed the int range, unchecked makes out-of-range values wrap
        // rather than throw, even inside a checked context.
        return unchecked((int)responseData.Timeout);
    }
}
